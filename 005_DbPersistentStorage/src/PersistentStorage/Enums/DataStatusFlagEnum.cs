namespace PersistentStorage.Enums
{
    /// <summary>
    /// Status flags of a process data or blackbox entry, each named after the column it sets.
    /// </summary>
    public enum DataStatusFlagEnum
    {
        IsDeletedOnClient,
        IsDeletedOnMaster,
        IsMasterDeletionRequested,
        IsSyncWithCloud
    }
}
