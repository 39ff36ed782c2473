using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PersistentStorage.Models;

namespace PersistentStorage.Interfaces
{
    public interface IMddbSyncRepository
    {
        Task InitAsync();

        Task<List<MddbModel>> GetAllModelsAsync();

        /// <summary>
        /// A pair of strings identifies an entry, and the same tuple form is used for deletion and
        /// lookup.
        /// </summary>
        Task SetSyncWithCloudFlagAsync(Tuple<string, string> tuple);

        Task AddOrUpdateEntryAsync(MddbModel model);

        Task DeleteByMasterId(Tuple<string, string> tuple);

        Task<MddbModel> GetEntryMasterId(Tuple<string, string> tuple);
    }
}
