namespace PersistentStorage.Enums
{
    /// <summary>
    /// Backup is 0, the value of an unassigned operation type.
    /// </summary>
    public enum MsbOperationTypeEnum
    {
        Backup,
        Recovery
    }
}
