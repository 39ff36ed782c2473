namespace Cross.Measurement
{
    /// <summary>
    /// Can be used in measurements to produce increasing ids 
    /// </summary>
    public sealed class MonotonicIdGenerator
    {
        private long _lastId = 0;

        /// <summary>
        /// Returns the value before incrementing, so the first id handed out is 0; the lock keeps
        /// two callers from getting the same id.
        /// </summary>
        public long GetNext()
        {
            lock (this)
            {
                return _lastId++;
            }
        }
    }
}
