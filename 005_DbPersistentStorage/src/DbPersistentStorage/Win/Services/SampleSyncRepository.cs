/*
 * Keeps a local SQLite log of sample packets downloaded from the cloud, with at most one row per
 * master id kept by AddOrUpdateEntryAsync. Each lookup, update and delete matches on MasterId and
 * acts only on the first matching row. The IsSyncWithCloud flag can be set directly from the model
 * or switched to true with SetSyncWithCloudFlagAsync, and GetAllModelsAsync returns every row with
 * its flag, so callers filter for unsynchronized samples themselves.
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
    /// Provides storage holding a log of all downloaded samples from the cloud
    /// </summary>
    public class SampleSyncRepository : ISampleSyncRepository
    {
        /// <summary>
        /// Connection provider for every query in this class. Unlike the other sync repositories,
        /// this class exposes no method that deletes all entries.
        /// </summary>
        private readonly IRepository _repositoryBase;
        private const string SampleSyncDbName = "sync.sqlite";

        public SampleSyncRepository(IFolderManager folderManager)
        {
            _repositoryBase = new RepositoryBase<SampleSyncEntity>(folderManager);
        }

        /// <inheritdoc/>
        public async Task InitAsync()
        {
            await _repositoryBase.InitAsync( SampleSyncDbName );
        }

        /// <inheritdoc/>
        public async Task<List<SampleModel>> GetAllModelsAsync()
        {
            var connection = (SQLiteAsyncConnection)_repositoryBase.GetConnetion();

            // Reads the whole table with no filter; the sync state is passed through on each
            // model.
            var data = await connection.Table<SampleSyncEntity>().ToListAsync();

            return data.Select( element => new SampleModel
            {
                MasterId = element.MasterId,
                FileName = element.FileName,
                IsSyncWithCloud = element.IsSyncWithCloud,
                Liuid = element.Liuid,
                Size = element.PacketSize,
                Time = element.DownloadTime,
            } ).ToList();
        }

        /// <inheritdoc/>
        public async Task SetSyncWithCloudFlagAsync(string masterId)
        {
            var connection = (SQLiteAsyncConnection)_repositoryBase.GetConnetion();

            // A master id with no row is ignored and no new row is created.
            var entry = await connection.Table<SampleSyncEntity>().Where( o => o.MasterId == masterId ).FirstOrDefaultAsync();

            if (entry != null)
            {
                entry.IsSyncWithCloud = true;

                await connection.UpdateAsync( entry );
            }
        }

        /// <inheritdoc/>
        public async Task AddOrUpdateEntryAsync(SampleModel model)
        {
            var connection = (SQLiteAsyncConnection)_repositoryBase.GetConnetion();

            // An existing row with the same master id is updated; otherwise a new row is inserted.
            var masterId = model.MasterId;
            // Only the first match is updated, so a master that already has more than one row
            // keeps the others as they are.
            var entry = await connection.Table<SampleSyncEntity>().Where( o => o.MasterId == masterId ).FirstOrDefaultAsync();

            if (entry != null)
            {
                // MasterId is the lookup key and stays unchanged; every other stored field is
                // overwritten, including IsSyncWithCloud, which can be set back to false this way.
                entry.DownloadTime = model.Time;
                entry.FileName = model.FileName;
                entry.IsSyncWithCloud = model.IsSyncWithCloud;
                entry.Liuid = model.Liuid;
                entry.PacketSize = model.Size;

                await connection.UpdateAsync( entry );
                return;
            }

            var newEntry = new SampleSyncEntity
            {
                DownloadTime = model.Time,
                FileName = model.FileName,
                IsSyncWithCloud = model.IsSyncWithCloud,
                Liuid = model.Liuid,
                MasterId = model.MasterId,
                PacketSize = model.Size
            };

            await connection.InsertAsync( newEntry );
        }

        /// <inheritdoc/>
        public async Task DeleteByMasterId(string masterId)
        {
            var connection = (SQLiteAsyncConnection)_repositoryBase.GetConnetion();

            // Only the first row for this master is deleted; a missing master does nothing.
            var entry = await connection.Table<SampleSyncEntity>().Where( o => o.MasterId == masterId ).FirstOrDefaultAsync();

            if (entry != null)
            {
                await connection.DeleteAsync( entry );
            }
        }

        /// <inheritdoc/>
        public async Task<SampleModel> GetEntryMasterId(string masterId)
        {
            var connection = (SQLiteAsyncConnection)_repositoryBase.GetConnetion();

            var entry = await connection.Table<SampleSyncEntity>().Where( o => o.MasterId == masterId ).FirstOrDefaultAsync();

            // Returns null when the master has no row.
            if (entry != null)
            {
                return new SampleModel
                {
                    MasterId = entry.MasterId,
                    FileName = entry.FileName,
                    IsSyncWithCloud = entry.IsSyncWithCloud,
                    Liuid = entry.Liuid,
                    Size = entry.PacketSize,
                    Time = entry.DownloadTime
                };
            }

            return null;
        }
    }
}
