using System.Collections.Generic;
using System.Threading.Tasks;
using PersistentStorage.Enums;
using PersistentStorage.Models;

namespace PersistentStorage.Interfaces
{
    public interface IMsbUpdateRepository
    {
        Task InitAsync();

        Task DeleteEntriesAsync();

        Task<MsbOperationModel> GetActiveEntryByMasterIdAsync(string masterId);

        /// <summary>
        /// Closing, updating and the active-entry lookup address entries by masterId. Deletion goes
        /// instead by the numeric id or by the operation id string.
        /// </summary>
        Task CloseEntriesForMasterAsync(string masterId);

        Task CreateEntryForMasterAsync(MsbOperationModel model);

        Task UpdateEntryForMasterAsync(string masterId, MsbOperationStepEnum step, CloudOperationStateEnum cloudState);

        Task DeleteEntryAsync(int id);

        Task<List<MsbOperationModel>> GetEntriesForCloudSynchronizationAsync();

        Task DeleteEntryByOperationIdAsync(string operationId);
    }
}
