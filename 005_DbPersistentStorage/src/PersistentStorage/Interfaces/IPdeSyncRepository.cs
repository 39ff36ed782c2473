using System.Collections.Generic;
using System.Threading.Tasks;
using PersistentStorage.Enums;
using PersistentStorage.Models;
using Welvalia.MCom.Webservice;

namespace PersistentStorage.Interfaces
{
    public interface IPdeSyncRepository
    {
        Task InitAsync();

        Task DeleteEntriesAsync();

        /// <summary>
        /// masterId is optional and defaults to null.
        /// </summary>
        Task<HashSet<ProzessDataItem>> GetNotSynchronizedGuidsAsync(string masterId = null);

        Task<HashSet<ProzessDataItem>> GetRequestedToDeleteGuidsAsync(string masterId);

        Task<List<PdeModel>> GetNotSynchronizedModelsAsync();

        Task<HashSet<ProzessDataItem>> GetAllPdeOfMachineAsync(string masterId);

        /// <summary>
        /// This takes ProzessDataItem values, unlike IBlackboxSyncRepository.SetFlagAsync, which
        /// takes Guids. Each call sets a single flag.
        /// </summary>
        Task SetFlagAsync(IEnumerable<ProzessDataItem> uuids, DataStatusFlagEnum flagType);

        Task AddEntriesAsync(IEnumerable<PdeModel> entries);

        Task DeleteByGuid(string uuid);

        Task<PdeModel> GetEntryByGuid(string uuid);
    }
}
