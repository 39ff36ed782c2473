/*
 * Maps one row of the SampleSync table: a file downloaded from a master, with its time, Liuid,
 * size and whether it has been synced with the cloud.
 */
using SQLite;
using System;

namespace DbPersistentStorage.Win.Models
{
    [Table("SampleSync")]
    public class SampleSyncEntity
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        /// <summary>
        /// MasterId is indexed because rows are typically filtered by master.
        /// </summary>
        [MaxLength(100), Indexed]
        public string MasterId { get; set; }

        public DateTime DownloadTime { get; set; }

        [MaxLength(200)]
        public string Liuid { get; set; }

        [MaxLength(100)]
        public string FileName { get; set; }

        public bool IsSyncWithCloud { get; set; }

        public long PacketSize { get; set; }
    }
}
