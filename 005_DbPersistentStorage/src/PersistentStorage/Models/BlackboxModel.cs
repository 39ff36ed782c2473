using System;

namespace PersistentStorage.Models
{
    /// <summary>
    /// One downloaded blackbox packet and its status flags.
    /// </summary>
    public class BlackboxModel
    {
        public DateTime Time { get; set; }

        public string Uuid { get; set; }

        public string OpMode { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime StopTime { get; set; }

        public string MasterId { get; set; }

        public string Liuid { get; set; }

        public long Size { get; set; }

        public string FileName { get; set; }

        /// <summary>
        /// Only two of the four DataStatusFlagEnum flags have a property here. IsDeletedOnMaster
        /// and IsSyncWithCloud are not carried on the model.
        /// </summary>
        public bool IsDeletedOnClient { get; set; }

        public bool IsMasterDeletionRequested { get; set; }
    }
}
