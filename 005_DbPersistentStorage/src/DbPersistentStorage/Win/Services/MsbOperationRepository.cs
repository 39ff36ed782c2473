/*
 * Keeps a local SQLite log of MSB operations per master and moves each one through a small life
 * cycle driven by CloudOperationStateEnum. An entry whose status is NotSet counts as the master's
 * active operation: GetActiveEntryByMasterIdAsync and UpdateEntryForMasterAsync act on the first
 * such row. CloseEntriesForMasterAsync moves all of a master's active rows to
 * CloudUpdateIsRequired. GetEntriesForCloudSynchronizationAsync picks them up from that state, and
 * the caller removes them by id or operation id once they have been handled.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ApplicationFolderManager.Interfaces;
using DbPersistentStorage.Win.Models;
using PersistentStorage.Enums;
using PersistentStorage.Interfaces;
using PersistentStorage.Models;
using SQLite;

namespace DbPersistentStorage.Win.Services
{
    /// <summary>
    /// Provides storage holding a log of local MSB operations
    /// </summary>
    public class MsbOperationRepository : IMsbUpdateRepository
    {
        private readonly IRepository _repositoryBase;
        private const string MsbOperationDbName = "sync.sqlite";

        public MsbOperationRepository(IFolderManager folderManager)
        {
            _repositoryBase = new RepositoryBase<MsbOperationEntity>(folderManager);
        }

        /// <inheritdoc/>
        public async Task InitAsync()
        {
            await _repositoryBase.InitAsync( MsbOperationDbName );
        }
        /// <inheritdoc/>
        public async Task DeleteEntriesAsync()
        {
            await _repositoryBase.DeleteEntriesAsync();
        }

        /// <inheritdoc/>
        public async Task<MsbOperationModel> GetActiveEntryByMasterIdAsync(string masterId)
        {
            // Active means the cloud status is still NotSet; if several rows qualify, only the
            // first is returned.
            var connection = (SQLiteAsyncConnection)_repositoryBase.GetConnetion();

            var entry = await connection.Table<MsbOperationEntity>()
                .Where( s => s.MasterId == masterId && s.CloudCloudOperationStatus == CloudOperationStateEnum.NotSet )
                .FirstOrDefaultAsync();

            if (entry == null)
            {
                return null;
            }

            return new MsbOperationModel
            {
                Id = entry.Id,
                MasterId = entry.MasterId,
                OperationId = entry.OperationId,
                OperationType = entry.OperationType,
                MsbLocalPath = entry.MsbLocalPath,
                OperationLocalPath = entry.OperationLocalPath,
                Step = entry.Step,
                CloudOperationStatus = entry.CloudCloudOperationStatus
            };
        }

        /// <inheritdoc/>
        public async Task CloseEntriesForMasterAsync(string masterId)
        {
            var connection = (SQLiteAsyncConnection)_repositoryBase.GetConnetion();

            var entries = await connection.Table<MsbOperationEntity>()
                .Where( s => s.MasterId == masterId && s.CloudCloudOperationStatus == CloudOperationStateEnum.NotSet ).ToListAsync();

            // With no active rows, it returns without calling UpdateAllAsync.
            if ( entries.Any() == false)
            {
                return;
            }
            foreach ( var msbOperationEntity in entries )
            {
                // Marking the rows CloudUpdateIsRequired removes them from the active queries and
                // queues them for GetEntriesForCloudSynchronizationAsync.
                msbOperationEntity.CloudCloudOperationStatus = CloudOperationStateEnum.CloudUpdateIsRequired;
            }

            await connection.UpdateAllAsync( entries );
        }

        /// <inheritdoc/>
        public async Task CreateEntryForMasterAsync(MsbOperationModel model)
        {
            var connection = (SQLiteAsyncConnection)_repositoryBase.GetConnetion();

            // Id is not copied from the model. A model created with CloudOperationStatus NotSet
            // becomes the master's active entry.
            var newEntry = new MsbOperationEntity
            {
                MasterId = model.MasterId,
                OperationId = model.OperationId,
                OperationType = model.OperationType,
                MsbLocalPath = model.MsbLocalPath,
                OperationLocalPath = model.OperationLocalPath,
                Step = model.Step,
                CloudCloudOperationStatus = model.CloudOperationStatus
            };

            await connection.InsertAsync( newEntry );
        }

        /// <inheritdoc/>
        public async Task UpdateEntryForMasterAsync(string masterId, MsbOperationStepEnum step, CloudOperationStateEnum cloudState)
        {
            var connection = (SQLiteAsyncConnection)_repositoryBase.GetConnetion();

            var entry = await connection.Table<MsbOperationEntity>()
                .Where( s => s.MasterId == masterId && s.CloudCloudOperationStatus == CloudOperationStateEnum.NotSet )
                .FirstOrDefaultAsync();

            // Without an active entry for this master, nothing is updated.
            if (entry == null)
            {
                return;
            }
            entry.Step = step;
            // Any cloudState other than NotSet ends the entry's active state, so later calls for
            // this master no longer find it.
            entry.CloudCloudOperationStatus = cloudState;

            await connection.UpdateAsync( entry );
        }

        /// <inheritdoc/>
        public async Task DeleteEntryAsync(int id)
        {
            var connection = (SQLiteAsyncConnection)_repositoryBase.GetConnetion();

            // FirstAsync throws when no row has this id, unlike the other delete methods here,
            // which ignore missing rows.
            var entry = await connection.Table<MsbOperationEntity>().Where( a => a.Id == id ).FirstAsync();

            await connection.DeleteAsync( entry );
        }

        /// <inheritdoc/>
        public async Task<List<MsbOperationModel>> GetEntriesForCloudSynchronizationAsync()
        {
            var connection = (SQLiteAsyncConnection)_repositoryBase.GetConnetion();

            var targets = await connection.Table<MsbOperationEntity>().Where( s => s.CloudCloudOperationStatus == CloudOperationStateEnum.CloudUpdateIsRequired ).ToListAsync();

            return targets.Select( entity => new MsbOperationModel
            {
                Id = entity.Id,
                MasterId = entity.MasterId,
                OperationId = entity.OperationId,
                OperationType = entity.OperationType,
                MsbLocalPath = entity.MsbLocalPath,
                OperationLocalPath = entity.OperationLocalPath,
                CloudOperationStatus = entity.CloudCloudOperationStatus,
                Step = entity.Step
            } ).ToList();
        }

        /// <inheritdoc/>
        public async Task DeleteEntryByOperationIdAsync(string operationId)
        {
            var connection = (SQLiteAsyncConnection)_repositoryBase.GetConnetion();

            // Only the first row with this operation id is deleted; a missing id does nothing.
            var entry = await connection.Table<MsbOperationEntity>().Where( t => t.OperationId == operationId ).FirstOrDefaultAsync();

            if ( entry != null )
            {
                await connection.DeleteAsync( entry );
            }
        }
    }
}
