using System.Threading.Tasks;

namespace PersistentStorage.Interfaces
{
    /// <summary>
    /// Database file and table of one entity type.
    /// </summary>
    public interface IRepository
    {
        /// <summary>
        /// Binds the repository to the database file dbName in the database folder; only once.
        /// </summary>
        Task InitAsync(string dbName);

        /// <summary>
        /// Drops the entity's table and creates it empty.
        /// </summary>
        Task DeleteEntriesAsync();

        /// <summary>
        /// A new connection to the database file.
        /// </summary>
        object GetConnetion();
    }
}
