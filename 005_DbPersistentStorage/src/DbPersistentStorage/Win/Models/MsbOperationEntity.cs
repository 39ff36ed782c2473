/*
 * Maps one row of the MsbOperation table, which tracks an operation on a master through its type,
 * current step and cloud operation state. It also records local paths for the operation and its
 * file.
 */
using PersistentStorage.Enums;
using SQLite;

namespace DbPersistentStorage.Win.Models
{
    [Table("MsbOperation")]
    public class MsbOperationEntity
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        /// <summary>
        /// MasterId and OperationId are both indexed, so either can serve as a lookup key.
        /// </summary>
        [Indexed, MaxLength(100)]
        public string MasterId { get; set; }

        [Indexed, MaxLength(100)]
        public string OperationId { get; set; }

        public MsbOperationTypeEnum OperationType { get; set; }

        [MaxLength(100)]
        public string MsbLocalPath { get; set; }

        [MaxLength(100)]
        public string OperationLocalPath { get; set; }

        public MsbOperationStepEnum Step { get; set; }

        public CloudOperationStateEnum CloudCloudOperationStatus { get; set; }
    }
}
