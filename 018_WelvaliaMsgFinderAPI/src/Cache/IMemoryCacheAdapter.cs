/*
 * Cache operations behind an interface: get-or-create, sync and async, where a factory builds and
 * configures the entry on a miss, plus removal by key.
 */
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Memory;

namespace Welvalia.MsgFinder.API.Cache
{
    public interface IMemoryCacheAdapter
    {
        TItem GetOrCreate<TItem>(object key, System.Func<ICacheEntry, TItem> factory);
        Task<TItem> GetOrCreateAsync<TItem>(object key, System.Func<ICacheEntry, Task<TItem>> factory);
        void Remove(object key);
    }
}
