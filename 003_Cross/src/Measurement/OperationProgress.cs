using System;

namespace Cross.Measurement
{
    /// <summary>
    /// Provides basic operation progress info (should be replaced by more compelete one)
    /// </summary>
    public class OperationProgress
    {
        /// <summary>
        /// number of bytes to be transferred
        /// </summary>
        public long BytesToTransfer { get; private set; }

        /// <summary>
        /// number of bytes transferred
        /// </summary>
        public long BytesTransferred { get; private set; }

        /// <summary>
        /// Indicates if progress should be visible - total bytes are more than 0 and transfer is not finished or was finished recently
        /// </summary>
        public bool IsVisible
        {
            get
            {
                // The time is read before taking the lock so waiting on the lock does not stretch
                // the three second window.
                var currentDateTime = DateTime.Now;
                lock (_lockObject)
                {
                    if(BytesToTransfer <= 0)
                    {
                        return false;
                    }

                    // A finished transfer stays visible for three seconds after the last
                    // SetTransfer call; SetBytesTransferred alone never moves that time.
                    if(BytesToTransfer <= BytesTransferred && currentDateTime - _lastRefreshTime >= _visibilitySpan)
                    {
                        return false;
                    }

                    return true;
                }
            }
        }

        /// <summary>
        /// Last time the transfer values are set together
        /// </summary>
        private DateTime _lastRefreshTime;

        /// <summary>
        /// Pessimistic lock obect to avoid broken synchronization of bytes to transfer and bytes transferred
        /// </summary>
        private readonly object _lockObject = new object();

        /// <summary>
        /// For how long after bytes to transfer is equal to bytes transferred we should keep visible progress
        /// </summary>
        private readonly TimeSpan _visibilitySpan = TimeSpan.FromSeconds(3);

        /// <summary>
        /// Sets the total byets to be transferred
        /// </summary>
        /// <param name="value">value to set</param>
        public void SetBytesToTransfer(long value)
        {
            lock (_lockObject)
            {
                BytesToTransfer = value;
            }
        }

        /// <summary>
        /// Sets is the total bytes to be transferred as well as the actual transferred bytes in the progress
        /// </summary>
        /// <param name="bytesToTransfer">bytes to transfer to save</param>
        /// <param name="bytesTransferred">bytes transferred</param>
        public void SetTransfer(long bytesToTransfer, long bytesTransferred)
        {
            // Only this setter stamps the refresh time, because it is the only one that writes
            // both counters together.
            var dateTimeNow = DateTime.Now;
            lock (_lockObject)
            {
                BytesToTransfer = bytesToTransfer;
                BytesTransferred = bytesTransferred;
                _lastRefreshTime = dateTimeNow;
            }
        }

        /// <summary>
        /// Sets the transferred bytes only
        /// </summary>
        /// <param name="value">bytes transferred value to set</param>
        public void SetBytesTransferred(long value)
        {
            lock (_lockObject)
            {
                BytesTransferred = value;
            }
        }

        /// <summary>
        /// Get the percentage of transfer completion based on current values
        /// </summary>
        /// <returns>percentage of transfer completion</returns>
        public int PercentageTransferred()
        {
            lock (_lockObject)
            {
                if(BytesToTransfer <= 0)
                {
                    return 0;
                }

                // Multiplying before dividing keeps whole-number precision, e.g. 250 of 1000 bytes
                // gives 25000 / 1000 = 25.
                var percent = (100 * BytesTransferred) / BytesToTransfer;
                // Clamped to 0..100 so an overshooting or negative count still shows a sane
                // percentage.
                if (percent >= 100)
                {
                    percent = 100;
                }
                else if(percent < 0)
                {
                    percent = 0;
                }

                return (int)percent;
            }
        }
    }
}
