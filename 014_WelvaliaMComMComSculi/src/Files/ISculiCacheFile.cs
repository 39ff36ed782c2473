/*
 * Internal contract for a file that can be copied into and out of a local cache.
 */
namespace Welvalia.MCom.MComSculi.Files
{
    internal interface ISculiCacheFile
    {
        string CachedFileName();

        bool IsCachedItem();

        bool CopyFromCache(string sDestFileName);

        bool CopyToCache(string sLocalFileName);
    }
}
