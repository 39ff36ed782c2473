using System.Collections.Generic;
using System.Threading.Tasks;
using PersistentStorage.Models;

namespace PersistentStorage.Interfaces
{
    public interface ILogSyncRepository
    {
        Task InitAsync();

        Task DeleteEntriesAsync();

        Task CreateEntryAsync(LogModel model);

        /// <summary>
        /// This takes LogModel.Id values. The parameterless DeleteEntriesAsync is a separate
        /// overload.
        /// </summary>
        Task DeleteEntriesAsync(IEnumerable<int> entryIds);

        Task<List<LogModel>> GetLogsAsync();
    }
}
