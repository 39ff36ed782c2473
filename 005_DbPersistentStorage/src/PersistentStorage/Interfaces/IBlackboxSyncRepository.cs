using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PersistentStorage.Enums;
using PersistentStorage.Models;
using Welvalia.MCom.Webservice;

namespace PersistentStorage.Interfaces
{
    public interface IBlackboxSyncRepository
    {
        Task InitAsync();

        Task DeleteEntriesAsync();

        Task<HashSet<ProzessDataItem>> GetNotSynchronizedGuidsAsync(string masterId = null);

        Task<List<BlackboxModel>> GetNotSynchronizedModelsAsync();

        Task<HashSet<ProzessDataItem>> GetGuidsAsync(string masterId);

        /// <summary>
        /// This method takes Guid values, while DeleteByGuid and GetEntryByGuid take strings,
        /// matching BlackboxModel's string Uuid.
        /// </summary>
        Task SetFlagAsync(HashSet<Guid> uuids, DataStatusFlagEnum flagType);

        Task AddEntriesAsync(IEnumerable<BlackboxModel> entries);

        Task DeleteByGuid(string uuid);

        Task<BlackboxModel> GetEntryByGuid(string uuid);
    }
}
