/*
 * Keeps a local SQLite log of MSB definitions downloaded from the cloud and converts them between
 * MsbSyncEntity rows and MsbInfo models. Rows are found by MsbName, and deletion also matches
 * ExternalFileName. CreateModelFromEntity is the single place where a row becomes an MsbInfo, and
 * both readers use it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ApplicationFolderManager.Interfaces;
using DbPersistentStorage.Win.Models;
using PersistentStorage.Interfaces;
using PersistentStorage.Models;
using SQLite;

namespace DbPersistentStorage.Win.Services
{
    /// <summary>
    /// Provides storage holding a log of all downloaded MSB entries from the cloud
    /// </summary>
    public class MsbSyncRepository : IMsbSyncRepository
    {
        /// <summary>
        /// Connection provider for every query in this class; InitAsync opens the database under
        /// the same name that the other sync repositories use.
        /// </summary>
        private readonly IRepository _repositoryBase;
        private const string MsbSyncDbName = "sync.sqlite";

        public MsbSyncRepository(IFolderManager folderManager)
        {
            _repositoryBase = new RepositoryBase<MsbSyncEntity>(folderManager);
        }

        /// <inheritdoc/>
        public async Task InitAsync()
        {
            await _repositoryBase.InitAsync( MsbSyncDbName );
        }

        /// <inheritdoc/>
        public async Task DeleteEntriesAsync()
        {
            await _repositoryBase.DeleteEntriesAsync();
        }

        /// <inheritdoc/>
        public async Task DeleteEntryByNameAsync(string msbName)
        {
            var connection = (SQLiteAsyncConnection)_repositoryBase.GetConnetion();

            // The name is matched against both MsbName and ExternalFileName, and every matching
            // row is deleted, each with its own DeleteAsync call.
            var entries = await connection.Table<MsbSyncEntity>().Where( t => t.MsbName == msbName || t.ExternalFileName == msbName )
                .ToListAsync();

            foreach ( var entry in entries )
            {
                await connection.DeleteAsync( entry );
            }
        }

        /// <inheritdoc/>
        public async Task CreateEntryAsync(MsbInfo model)
        {
            var connection = (SQLiteAsyncConnection)_repositoryBase.GetConnetion();

            var newEntry = new MsbSyncEntity
            {
                MsbName = model.MsbName,
                ExternalFileName = model.ExternalFileName,
                Regexp = model.Regexp,
                MsbId = model.MsbId,
                TimeStamp = model.Timestamp,
                MsbType = model.MsbType,
                Creator = model.Creator,
                Version = model.Version
            };

            await connection.InsertAsync( newEntry );
        }

        /// <inheritdoc/>
        public async Task UpdateEntryAsync(MsbInfo model)
        {
            var connection = (SQLiteAsyncConnection)_repositoryBase.GetConnetion();

            // FirstAsync throws when no row has this MsbName. If several match, only the first is
            // updated.
            var entry = await connection.Table<MsbSyncEntity>().Where( e => e.MsbName == model.MsbName ).FirstAsync();

            // MsbName and ExternalFileName are left unchanged; only the remaining fields are
            // overwritten from the model.
            entry.MsbId = model.MsbId;
            entry.Regexp = model.Regexp;
            entry.TimeStamp = model.Timestamp;
            entry.MsbType = model.MsbType;
            entry.Creator = model.Creator;
            entry.Version = model.Version;

            await connection.UpdateAsync( entry );
        }

        /// <inheritdoc/>
        public async Task<List<MsbInfo>> GetMsbsAsync()
        {
            var connection = (SQLiteAsyncConnection)_repositoryBase.GetConnetion();

            var data = await connection.Table<MsbSyncEntity>().ToListAsync();

            return data.Select( CreateModelFromEntity ).ToList();
        }

        /// <inheritdoc/>
        public async Task<MsbInfo> GetMsbByNameAsync(string msbName)
        {
            var connection = (SQLiteAsyncConnection)_repositoryBase.GetConnetion();

            var entity = await connection.Table<MsbSyncEntity>().Where( e => e.MsbName == msbName ).FirstOrDefaultAsync();

            // Returns null when no row has this name.
            return entity == null ? null : CreateModelFromEntity( entity );
        }

        /// <summary>
        /// MsbType is passed to the MsbInfo constructor rather than set as a property; the other
        /// fields are copied one to one.
        /// </summary>
        private static MsbInfo CreateModelFromEntity(MsbSyncEntity entity)
        {
            return new MsbInfo( entity.MsbType )
            {
                MsbName = entity.MsbName,
                ExternalFileName = entity.ExternalFileName,
                MsbId = entity.MsbId,
                Timestamp = entity.TimeStamp,
                Regexp = entity.Regexp,
                Creator = entity.Creator,
                Version = entity.Version
            };
        }
    }
}
