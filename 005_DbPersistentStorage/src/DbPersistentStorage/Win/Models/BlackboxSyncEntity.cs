/*
 * Maps one row of the BlackboxSync SQLite table through sqlite-net attributes. Each row records a
 * downloaded packet's uuid, operating mode, start, stop and download times, master, file name and
 * size. It also holds flags for cloud sync and for deletion on client and master.
 */
using System;
using SQLite;

namespace DbPersistentStorage.Win.Models
{
    [Table("BlackboxSync")]
    public class BlackboxSyncEntity
    {
        /// <summary>
        /// SQLite assigns Id on insert, so new objects can leave it at zero.
        /// </summary>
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
}
