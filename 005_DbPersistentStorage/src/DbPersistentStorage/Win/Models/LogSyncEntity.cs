/*
 * Maps one row of the LogSync table: a log file tied to an operation id and a Liuid, with its date
 * and operation type.
 */
using PersistentStorage.Enums;
using System;
using SQLite;

namespace DbPersistentStorage.Win.Models
{
    [Table("LogSync")]
    public class LogSyncEntity
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public DateTime Date { get; set; }

        [MaxLength(100)]
        public string OperationId { get; set; }

        [MaxLength(300)]
        public string LogFileName { get; set; }

        [MaxLength(100)]
        public string Liuid { get; set; }

        /// <summary>
        /// sqlite-net stores this enum column as its integer value, so reordering the enum's
        /// members changes how existing rows read back.
        /// </summary>
        public LogOperationTypeEnum Type { get; set; }
    }
}
