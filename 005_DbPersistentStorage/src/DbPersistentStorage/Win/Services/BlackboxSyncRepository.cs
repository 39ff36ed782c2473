/*
 * Keeps a local SQLite log of BLACKBOX entries downloaded from the cloud and the status flags each
 * one picks up afterwards. Every query takes the connection from a RepositoryBase built for
 * BlackboxSyncEntity, and InitAsync passes it the same database name that the MSB and sample
 * repositories use. Rows go in through AddEntriesAsync. SetFlagAsync then switches one flag to
 * true on a set of rows. Readers select rows by master id or by whether IsSyncWithCloud is still
 * false, and return them either as BlackboxModel objects or as ProzessDataItem sets whose times
 * are text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using ApplicationFolderManager.Interfaces;
using Cross.Extensions;
using DbPersistentStorage.Win.Models;
using Welvalia.MCom.Webservice;
using PersistentStorage.Enums;
using PersistentStorage.Interfaces;
using PersistentStorage.Models;
using SQLite;
using IRepository = PersistentStorage.Interfaces.IRepository;

namespace DbPersistentStorage.Win.Services
{
    /// <summary>
    /// Provides storage holding a log of all downloaded BLACKBOX entries from the cloud
    /// </summary>
    public class BlackboxSyncRepository : IBlackboxSyncRepository
    {
        /// <summary>
        /// Connection provider for every query in this class; the methods cast the connection it
        /// hands out to SQLiteAsyncConnection and query it directly.
        /// </summary>
        private readonly IRepository _repositoryBase;
        private const string BlackboxSyncDbName = "sync.sqlite";

        /// <summary>
        /// Batch size for SetFlagAsync, which caps how many uuid values go into each Contains
        /// filter sent to SQLite.
        /// </summary>
        private const int MaxEntries = 400;

        public BlackboxSyncRepository(IFolderManager folderManager)
        {
            _repositoryBase = new RepositoryBase<BlackboxSyncEntity>(folderManager);
        }

        /// <inheritdoc/>
        public async Task InitAsync()
        {
            await _repositoryBase.InitAsync( BlackboxSyncDbName );
        }

        /// <inheritdoc/>
        public async Task DeleteEntriesAsync()
        {
            await _repositoryBase.DeleteEntriesAsync();
        }

        /// <inheritdoc/>
        public async Task<HashSet<ProzessDataItem>> GetNotSynchronizedGuidsAsync(string masterId = null)
        {
            var connection = (SQLiteAsyncConnection)_repositoryBase.GetConnetion();

            List<BlackboxSyncEntity> entities;
            // A null or empty masterId drops the master filter, so unsynchronized rows from every
            // master are returned.
            if (String.IsNullOrEmpty( masterId ))
            {
                entities = await connection.Table<BlackboxSyncEntity>().Where( s => s.IsSyncWithCloud == false ).ToListAsync();
            }
            else
            {
                entities = await connection.Table<BlackboxSyncEntity>().Where( s => s.MasterId == masterId && s.IsSyncWithCloud == false ).ToListAsync();
            }

            // Time fields are formatted with the invariant culture, so the text does not depend on
            // the machine's locale.
            var guids = new HashSet<ProzessDataItem>();
            foreach ( var entry in entities )
            {
                var item = new ProzessDataItem
                {
                    Uuid = entry.Uuid,
                    OperationMode = entry.OpMode,
                    StartTime = entry.StartTime.ToString( CultureInfo.InvariantCulture ),
                    StopTime = entry.StopTime.ToString( CultureInfo.InvariantCulture )
                };
                guids.Add( item );
            }

            return guids;
        }

        /// <inheritdoc/>
        public async Task<List<BlackboxModel>> GetNotSynchronizedModelsAsync()
        {
            var connection = (SQLiteAsyncConnection)_repositoryBase.GetConnetion();

            // Unlike GetNotSynchronizedGuidsAsync, this has no master filter and returns every row
            // still waiting for the cloud.
            var data = await connection.Table<BlackboxSyncEntity>().Where( s => s.IsSyncWithCloud == false ).ToListAsync();
            return data.Select( element => new BlackboxModel
            {
                Time = element.DownloadTime,
                Uuid = element.Uuid,
                OpMode = element.OpMode,
                StartTime = element.StartTime,
                StopTime = element.StopTime,
                MasterId = element.MasterId,
                Liuid = element.Liuid,
                Size = element.PacketSize,
                IsMasterDeletionRequested = element.IsMasterDeletionRequested,
                IsDeletedOnClient = element.IsDeletedOnClient,
                FileName = element.FileName
            } ).ToList();
        }

        /// <inheritdoc/>
        public async Task<HashSet<ProzessDataItem>> GetGuidsAsync(string masterId)
        {
            var connection = (SQLiteAsyncConnection)_repositoryBase.GetConnetion();

            // Returns rows for this master whatever their sync state; an unknown master gives an
            // empty set.
            var entities = await connection.Table<BlackboxSyncEntity>().Where( s => s.MasterId == masterId ).ToListAsync();

            var guids = new HashSet<ProzessDataItem>();
            foreach ( var entry in entities )
            {
                var item = new ProzessDataItem
                {
                    Uuid = entry.Uuid,
                    OperationMode = entry.OpMode,
                    StartTime = entry.StartTime.ToString( CultureInfo.InvariantCulture ),
                    StopTime = entry.StopTime.ToString( CultureInfo.InvariantCulture )
                };
                guids.Add( item );
            }

            return guids;
        }

        /// <inheritdoc/>
        public async Task SetFlagAsync(HashSet<Guid> uuids, DataStatusFlagEnum flagType)
        {
            var connection = (SQLiteAsyncConnection)_repositoryBase.GetConnetion();

            var table = connection.Table<BlackboxSyncEntity>();

            // Converts the Guids to their default string form so they can be compared with the
            // Uuid column.
            var guidsCopy = new HashSet<string>();
            foreach ( var guid in uuids )
            {
                guidsCopy.Add( guid.ToString() );
            }

            var entriesToUpdate = new List<BlackboxSyncEntity>();
            // The loop ends only when TakeAndRemove returns an empty batch, so it relies on each
            // call shrinking guidsCopy. If each call takes up to 400, then 1000 uuids give queries
            // of 400, 400 and 200, and a fourth, empty batch breaks the loop.
            while (true)
            {
                var tempGuids = guidsCopy.TakeAndRemove( MaxEntries );
                if (tempGuids.Any() == false)
                {
                    break;
                }
                // Uuids with no matching row are skipped without an error.
                var list = await table.Where( s => tempGuids.Contains( s.Uuid ) ).ToListAsync();

                foreach ( var element in list )
                {
                    // An unsupported flag throws here, before UpdateAllAsync runs, so nothing from
                    // this call is written.
                    SetStatusFlag( element, flagType );
                }

                entriesToUpdate.AddRange( list );
            }

            // All changed rows are written in one call after every batch has been read; an empty
            // uuid set reaches here with an empty list.
            await connection.UpdateAllAsync( entriesToUpdate );
        }

        /// <inheritdoc/>
        public async Task AddEntriesAsync(IEnumerable<BlackboxModel> entries)
        {
            var connection = (SQLiteAsyncConnection)_repositoryBase.GetConnetion();

            // The status flags are not copied from the model, so new rows start with the entity's
            // default values.
            var newEntries = entries.Select( entry => new BlackboxSyncEntity
            {
                DownloadTime = entry.Time,
                Uuid = entry.Uuid,
                OpMode = entry.OpMode,
                StartTime = entry.StartTime,
                StopTime = entry.StopTime,
                MasterId = entry.MasterId,
                Liuid = entry.Liuid,
                PacketSize = entry.Size,
                FileName = entry.FileName
            } ).ToList();

            await connection.InsertAllAsync( newEntries );
        }

        /// <inheritdoc/>
        public async Task DeleteByGuid(string uuid)
        {
            var connection = (SQLiteAsyncConnection)_repositoryBase.GetConnetion();

            // Only the first row with this uuid is deleted; a missing uuid does nothing.
            var entry = await connection.Table<BlackboxSyncEntity>().Where( o => o.Uuid == uuid ).FirstOrDefaultAsync();

            if ( entry != null )
            {
                await connection.DeleteAsync( entry );
            }
        }

        /// <inheritdoc/>
        public async Task<BlackboxModel> GetEntryByGuid(string uuid)
        {
            var connection = (SQLiteAsyncConnection)_repositoryBase.GetConnetion();

            var entry = await connection.Table<BlackboxSyncEntity>().Where( o => o.Uuid == uuid ).FirstOrDefaultAsync();

            // Returns null when no row has this uuid.
            if ( entry != null )
            {
                return new BlackboxModel
                {
                    Uuid = entry.Uuid,
                    OpMode = entry.OpMode,
                    StartTime = entry.StartTime,
                    StopTime = entry.StopTime,
                    IsDeletedOnClient = entry.IsDeletedOnClient,
                    IsMasterDeletionRequested = entry.IsMasterDeletionRequested,
                    Liuid = entry.Liuid,
                    MasterId = entry.MasterId,
                    Size = entry.PacketSize,
                    Time = entry.DownloadTime,
                    FileName = entry.FileName
                };
            }

            return null;
        }

        /// <summary>
        /// Only sets flags to true and never clears them. Any enum value outside the four handled
        /// cases throws NotSupportedException.
        /// </summary>
        private void SetStatusFlag(BlackboxSyncEntity element, DataStatusFlagEnum flagType)
        {
            switch ( flagType )
            {
                case DataStatusFlagEnum.IsDeletedOnClient:
                    element.IsDeletedOnClient = true;
                    break;
                case DataStatusFlagEnum.IsDeletedOnMaster:
                    element.IsDeletedOnMaster = true;
                    break;
                case DataStatusFlagEnum.IsMasterDeletionRequested:
                    element.IsMasterDeletionRequested = true;
                    break;
                case DataStatusFlagEnum.IsSyncWithCloud:
                    element.IsSyncWithCloud = true;
                    break;
                default:
                    throw new NotSupportedException("Not handled DataStatusFlagEnum value");
            }
        }
    }
}
