/*
 * Maps one row of the PdeSync table for a downloaded process-data record, with its timing, master,
 * file, size and the cloud-sync and deletion flags. An extension converts a row into the
 * web-service ProzessDataItem that the repository hands back to callers.
 */
using Welvalia.MCom.Webservice;
using System;
using System.Globalization;
using SQLite;

namespace DbPersistentStorage.Win.Models
{
    [Table("PdeSync")]
    public class PdeSyncEntity
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        [Indexed]
        public string Uuid { get; set; }

        public string OpMode { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime StopTime { get; set; }

        public DateTime DownloadTime { get; set; }

        [MaxLength(100)]
        public string MasterId { get; set; }

        [MaxLength(200)]
        public string Liuid { get; set; }

        [MaxLength(100)]
        public string FileName { get; set; }

        public bool IsSyncWithCloud { get; set; }

        public bool IsDeletedOnClient { get; set; }

        public bool IsDeletedOnMaster { get; set; }

        public bool IsMasterDeletionRequested { get; set; }

        public long PacketSize { get; set; }
    }

    public static class PdeSyncEntityExtensions
    {
        /// <summary>
        /// Copies only the uuid, operation mode and start/stop times. The times become
        /// invariant-culture strings, so their text does not vary with the machine's locale.
        /// Download time, master, file, size and every flag are dropped.
        /// </summary>
        public static ProzessDataItem ConvertToProcessDataItem(this PdeSyncEntity syncEntity)
        {
            return new ProzessDataItem
            {
                Uuid = syncEntity.Uuid,
                OperationMode = syncEntity.OpMode,
                StartTime = syncEntity.StartTime.ToString(CultureInfo.InvariantCulture),
                StopTime = syncEntity.StopTime.ToString(CultureInfo.InvariantCulture),
            };
        }
    }
}
