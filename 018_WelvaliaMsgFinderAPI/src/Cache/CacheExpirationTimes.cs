/*
 * Fixed cache lifetimes: two minutes for entries that change often, one hour otherwise.
 */
using System;

namespace Welvalia.MsgFinder.API.Cache
{
    public class CacheExpirationTimes
    {
        public static TimeSpan ExpiresFrequently => TimeSpan.FromMinutes(2);
        public static TimeSpan ExpiresRarely => TimeSpan.FromHours(1);
    }
}
