/*
 * Reads the local and UTC clock anew on each property access.
 */
using System;

namespace Welvalia.MsgFinder.Common.Utility
{
    public class SystemTime : ISystemTime
    {
        public DateTime Current => DateTime.Now;
        public DateTime CurrentUtc => DateTime.UtcNow;
    }
}
