using System.Collections.Generic;
using System.Threading.Tasks;
using PersistentStorage.Models;

namespace PersistentStorage.Interfaces
{
    public interface ISampleSyncRepository
    {
        Task InitAsync();

        Task<List<SampleModel>> GetAllModelsAsync();

        /// <summary>
        /// Entries are keyed by a single masterId string, unlike the two-string tuple of
        /// IMddbSyncRepository.
        /// </summary>
        Task SetSyncWithCloudFlagAsync(string masterId);

        Task AddOrUpdateEntryAsync(SampleModel model);

        Task DeleteByMasterId(string masterId);

        Task<SampleModel> GetEntryMasterId(string masterId);
    }
}
