/*
 * Implements the cache adapter by handing each call straight to the injected IMemoryCache, so
 * lookup, expiry and eviction follow that cache's own rules.
 */
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Memory;

namespace Welvalia.MsgFinder.API.Cache
{
    public class MemoryCacheAdapter : IMemoryCacheAdapter
    {
        private readonly IMemoryCache _memoryCache;

        public MemoryCacheAdapter(IMemoryCache memoryCache)
        {
            _memoryCache = memoryCache;
        }

        /// <summary>
        /// The factory runs only on a miss; it receives the new entry, on which it can set an
        /// expiration such as those in CacheExpirationTimes.
        /// </summary>
        public TItem GetOrCreate<TItem>(object key, System.Func<ICacheEntry, TItem> factory)
        {
            return _memoryCache.GetOrCreate<TItem>(key, factory);
        }

        public Task<TItem> GetOrCreateAsync<TItem>(object key, System.Func<ICacheEntry, Task<TItem>> factory)
        {
            return _memoryCache.GetOrCreateAsync<TItem>(key, factory);
        }

        public void Remove(object key)
        {
            _memoryCache.Remove(key);
        }
    }
}
