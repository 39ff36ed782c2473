namespace PersistentStorage.Enums
{
    /// <summary>
    /// Cloud state of an MSB operation: NotSet while active, CloudUpdateIsRequired once closed and
    /// waiting to be reported.
    /// </summary>
    public enum CloudOperationStateEnum
    {
        NotSet,
        CloudUpdateIsRequired
    }
}
