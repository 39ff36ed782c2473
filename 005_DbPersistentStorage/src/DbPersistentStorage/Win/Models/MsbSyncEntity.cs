/*
 * Maps one row of the MsbSync table, describing a stored item by name, external file name,
 * pattern, id, type, timestamp, creator and version.
 */
using Cross.Enums;
using System;
using SQLite;

namespace DbPersistentStorage.Win.Models
{
    [Table("MsbSync")]
    public class MsbSyncEntity
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        /// <summary>
        /// Name is indexed and may be up to 300 characters, while MsbId carries no declared length.
        /// </summary>
        [Indexed, MaxLength(300)]
        public string MsbName { get; set; }

        [MaxLength(300)]
        public string ExternalFileName { get; set; }

        [MaxLength(200)]
        public string Regexp { get; set; }

        public string MsbId { get; set; }

        public MsbTypeEnum MsbType { get; set; }

        public DateTime TimeStamp { get; set; }

        [MaxLength(100)]
        public string Creator { get; set; }

        [MaxLength(100)]
        public string Version { get; set; }
    }
}
