using System;

namespace Welvalia.MsgFinder.Common.Utility
{
    /// <summary>
    /// Service that provides current date.
    /// </summary>
    public interface ISystemTime
    {
        /// <summary>
        /// Returns current date time.
        /// </summary>
        DateTime Current { get; }

        /// <summary>
        /// Returns current UTC date time.
        /// </summary>
        DateTime CurrentUtc { get; }
    }
}
