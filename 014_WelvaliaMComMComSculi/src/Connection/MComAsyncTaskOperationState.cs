namespace Welvalia.MCom.MComSculi.Connection
{
    /// <summary>
    /// State of an asynchronous task operation.
    /// </summary>
    public enum MComAsyncTaskOperationState
    {
        /// <summary>
        /// Numeric values cross the COM boundary, so they must not be renumbered.
        /// </summary>
        None = 0,
        Running = 1,
        Terminated = 2,
        UserCancelled = 3,
        Error = 4
    }
}
