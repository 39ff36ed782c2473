using System.Collections.Generic;
using System.Threading.Tasks;
using PersistentStorage.Models;

namespace PersistentStorage.Interfaces
{
    public interface ISampleConfigurationSyncRepository
    {
        Task InitAsync();

        /// <summary>
        /// The interface only reads. It offers no way to add or change entries.
        /// </summary>
        Task<List<SampleConfigModel>> GetAllModelsAsync();
    }
}
