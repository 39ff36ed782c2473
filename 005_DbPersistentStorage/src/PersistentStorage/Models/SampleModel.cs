using System;

namespace PersistentStorage.Models
{
    /// <summary>
    /// One downloaded file of a machine.
    /// </summary>
    public class SampleModel
    {
        public string MasterId { get; set; }

        public DateTime Time { get; set; }

        public string Liuid { get; set; }

        public string FileName { get; set; }

        public long Size { get; set; }

        public bool IsSyncWithCloud { get; set; }
    }
}
