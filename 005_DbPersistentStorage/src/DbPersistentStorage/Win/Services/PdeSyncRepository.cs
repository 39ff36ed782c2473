/*
 * Stores and queries process-data download records in the PdeSync table of the sync.sqlite
 * database. It converts between PdeSyncEntity rows, PdeModel objects and ProzessDataItem items. A
 * RepositoryBase<PdeSyncEntity> resolves the file path, so InitAsync must finish before any other
 * call; every data-accessing method asks that base for a connection, and the base throws until it
 * is initialized. Each such request creates a new SQLiteAsyncConnection. SetFlagAsync reads
 * matching rows in uuid batches and writes them all back in one update.
 */
using ApplicationFolderManager.Interfaces;
using Cross.Extensions;
using DbPersistentStorage.Win.Models;
using Welvalia.MCom.Webservice;
using PersistentStorage.Enums;
using PersistentStorage.Interfaces;
using PersistentStorage.Models;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DbPersistentStorage.Win.Services
{
    public class PdeSyncRepository : IPdeSyncRepository
    {
        /// <summary>
        /// Typed as IRepository, so every use casts the object from GetConnetion back to
        /// SQLiteAsyncConnection.
        /// </summary>
        private IRepository RepositoryBase { get; }
        /// <summary>
        /// Passed to RepositoryBase.InitAsync, which joins it to the application's database folder.
        /// </summary>
        private readonly string PdeSyncDbName = "sync.sqlite";
        /// <summary>
        /// Batch size passed to TakeAndRemove in SetFlagAsync, bounding how many uuids go into each
        /// Contains query.
        /// </summary>
        private readonly int MaxEntries = 400;

        public PdeSyncRepository(IFolderManager folderManager)
        {
            RepositoryBase = new RepositoryBase<PdeSyncEntity>(folderManager);
        }

        /// <summary>
        /// A second call throws InvalidOperationException from the base.
        /// </summary>
        public async Task InitAsync()
        {
            await RepositoryBase.InitAsync(PdeSyncDbName);
        }

        /// <summary>
        /// Drops and recreates the PdeSync table, discarding every row.
        /// </summary>
        public async Task DeleteEntriesAsync()
        {
            await RepositoryBase.DeleteEntriesAsync();
        }

        /// <summary>
        /// Returns rows not yet synced with the cloud: from all masters when masterId is null or
        /// empty, otherwise only that master's. Each row passes through ConvertToProcessDataItem,
        /// so callers receive only the uuid, mode and start/stop times.
        /// </summary>
        public async Task<HashSet<ProzessDataItem>> GetNotSynchronizedGuidsAsync(string masterId = null)
        {
            var query = ((SQLiteAsyncConnection)RepositoryBase.GetConnetion()).Table<PdeSyncEntity>();
            List<PdeSyncEntity> entries;

            if (string.IsNullOrEmpty(masterId))
            {
                entries = await query.Where(s => s.IsSyncWithCloud == false).ToListAsync();
            }
            else
            {
                entries = await query.Where(s => s.MasterId == masterId && s.IsSyncWithCloud == false).ToListAsync();
            }

            return new HashSet<ProzessDataItem>(entries.Select(q => q.ConvertToProcessDataItem()).ToList());
        }

        /// <summary>
        /// Selects this master's rows whose deletion was requested (IsMasterDeletionRequested true)
        /// but not yet confirmed (IsDeletedOnMaster still false).
        /// </summary>
        public async Task<HashSet<ProzessDataItem>> GetRequestedToDeleteGuidsAsync(string masterId)
        {
            var connection = (SQLiteAsyncConnection)RepositoryBase.GetConnetion();

            var result = await connection.Table<PdeSyncEntity>()
                .Where(s => s.MasterId == masterId && s.IsMasterDeletionRequested && !s.IsDeletedOnMaster)
                .ToListAsync();

            return new HashSet<ProzessDataItem>(result.Select(q => q.ConvertToProcessDataItem()).ToList());
        }

        /// <summary>
        /// Unlike GetNotSynchronizedGuidsAsync, this returns full PdeModel objects and never
        /// filters by master. IsDeletedOnMaster and IsSyncWithCloud are not copied into the model.
        /// </summary>
        public async Task<List<PdeModel>> GetNotSynchronizedModelsAsync()
        {
            var conn = (SQLiteAsyncConnection)RepositoryBase.GetConnetion();
            var entries = await conn.Table<PdeSyncEntity>()
                .Where(s => !s.IsSyncWithCloud)
                .ToListAsync();

            return entries.Select(element => new PdeModel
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
                FileName = element.FileName,
            }).ToList();
        }

        /// <summary>
        /// Returns every row of the master, whatever its sync or deletion flags.
        /// </summary>
        public async Task<HashSet<ProzessDataItem>> GetAllPdeOfMachineAsync(string masterId)
        {
            var conn = (SQLiteAsyncConnection)RepositoryBase.GetConnetion();
            var entries = await conn.Table<PdeSyncEntity>()
                .Where(s => s.MasterId == masterId)
                .ToListAsync();

            return new HashSet<ProzessDataItem>(entries.Select(q => q.ConvertToProcessDataItem()).ToList());
        }

        /// <summary>
        /// Sets one flag to true on each row whose Uuid appears in uuids; this method never clears
        /// a flag. All batches are read before the single write, so a failing read leaves the table
        /// unchanged.
        /// </summary>
        public async Task SetFlagAsync(IEnumerable<ProzessDataItem> uuids, DataStatusFlagEnum flagType)
        {
            var connection = (SQLiteAsyncConnection)RepositoryBase.GetConnetion();
            var table = connection.Table<PdeSyncEntity>();
            // Copying into a string set collapses duplicate uuids and leaves the caller's sequence
            // untouched. The loop below ends only when TakeAndRemove yields an empty batch.
            var guidsCopy = CreateGuidsCopy(uuids);
            var entriesToUpdate = new List<PdeSyncEntity>();

            while (true)
            {
                var tempGuids = guidsCopy.TakeAndRemove(MaxEntries);
                if (!tempGuids.Any()) break;

                // sqlite-net turns Contains on the batch into an IN clause on Uuid. Uuids with no
                // matching row are skipped, and every row sharing a uuid is updated.
                var entries = await table.Where(s => tempGuids.Contains(s.Uuid)).ToListAsync();
                entries.ForEach(e => SetStatusFlag(e, flagType));
                entriesToUpdate.AddRange(entries);
            }

            // One update covers the rows gathered from every batch.
            await connection.UpdateAllAsync(entriesToUpdate);
        }

        /// <summary>
        /// Keeps only the Uuid strings, so items that share a Uuid become one key.
        /// </summary>
        private HashSet<string> CreateGuidsCopy(IEnumerable<ProzessDataItem> uuids)
        {
            HashSet<string> copyGuids = new HashSet<string>();
            foreach (var uuid in uuids)
            {
                copyGuids.Add(uuid.Uuid);
            }

            return copyGuids;
        }

        /// <summary>
        /// Inserts one new row per model in a single InsertAll call. Every flag starts false and
        /// SQLite assigns Id. Uuid is indexed but not unique, so adding an existing uuid creates a
        /// second row.
        /// </summary>
        public async Task AddEntriesAsync(IEnumerable<PdeModel> entries)
        {
            var conn = (SQLiteAsyncConnection)RepositoryBase.GetConnetion();
            var dbItems = entries
                .Select(entry => new PdeSyncEntity
                {
                    DownloadTime = entry.Time,
                    Uuid = entry.Uuid,
                    OpMode = entry.OpMode,
                    StartTime = entry.StartTime,
                    StopTime = entry.StopTime,
                    MasterId = entry.MasterId,
                    Liuid = entry.Liuid,
                    PacketSize = entry.Size,
                    FileName = entry.FileName,
                })
                .ToList();
            await conn.InsertAllAsync(dbItems);
        }

        /// <summary>
        /// Deletes only the first row found with this uuid; any other rows with the same uuid
        /// remain. A uuid with no row does nothing.
        /// </summary>
        public async Task DeleteByGuid(string uuid)
        {
            var connection = (SQLiteAsyncConnection)RepositoryBase.GetConnetion();
            var entry = await connection.Table<PdeSyncEntity>().Where(o => o.Uuid == uuid).FirstOrDefaultAsync();

            if (entry != null)
            {
                await connection.DeleteAsync(entry);
            }
        }

        /// <summary>
        /// Returns null when no row matches; with duplicate uuids the first row found is used.
        /// IsDeletedOnMaster and IsSyncWithCloud are not mapped into the model.
        /// </summary>
        public async Task<PdeModel> GetEntryByGuid(string uuid)
        {
            var conn = (SQLiteAsyncConnection)RepositoryBase.GetConnetion();
            var entry = await conn.Table<PdeSyncEntity>().Where(o => o.Uuid == uuid).FirstOrDefaultAsync();

            if (entry != null)
            {
                return new PdeModel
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
                    FileName = entry.FileName,
                };
            }

            return null;
        }

        /// <summary>
        /// Maps the enum value to the matching boolean column and sets it true. Any other value
        /// throws NotSupportedException. In SetFlagAsync that happens only when rows matched,
        /// before UpdateAllAsync runs, so nothing is written.
        /// </summary>
        private static void SetStatusFlag(PdeSyncEntity element, DataStatusFlagEnum flagType)
        {
            switch (flagType)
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
                    throw new NotSupportedException($"Not handled {nameof(DataStatusFlagEnum)} value");
            }
        }
    }
}
