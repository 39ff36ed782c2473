namespace PersistentStorage.Enums
{
    /// <summary>
    /// Kind of log operation that produced a log entry.
    /// </summary>
    public enum LogOperationTypeEnum
    {
        Download,
        Upload
    }
}
