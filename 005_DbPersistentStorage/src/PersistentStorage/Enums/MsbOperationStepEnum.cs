namespace PersistentStorage.Enums
{
    /// <summary>
    /// Where a local MSB operation has got to.
    /// </summary>
    public enum MsbOperationStepEnum
    {
        Started,
        Transferred,
        Finished
    }
}
