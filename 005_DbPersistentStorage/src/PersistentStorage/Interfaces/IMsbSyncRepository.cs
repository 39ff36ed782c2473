using System.Collections.Generic;
using System.Threading.Tasks;
using PersistentStorage.Models;

namespace PersistentStorage.Interfaces
{
    public interface IMsbSyncRepository
    {
        Task InitAsync();

        Task DeleteEntriesAsync();

        /// <summary>
        /// Deletion and lookup go by MsbName, and lookup returns a single MsbInfo.
        /// </summary>
        Task DeleteEntryByNameAsync(string msbName);

        Task CreateEntryAsync(MsbInfo model);

        Task UpdateEntryAsync(MsbInfo model);

        Task<List<MsbInfo>> GetMsbsAsync();

        Task<MsbInfo> GetMsbByNameAsync(string msbName);
    }
}
