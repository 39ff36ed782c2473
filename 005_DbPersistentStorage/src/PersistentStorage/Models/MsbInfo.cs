using System;
using Cross.Enums;

namespace PersistentStorage.Models
{
    /// <summary>
    /// One MSB of the catalogue; its type is fixed when it is created.
    /// </summary>
    public class MsbInfo
    {
        public MsbInfo(MsbTypeEnum msbType)
        {
            MsbType = msbType;
        }

        public MsbTypeEnum MsbType { get; }

        public string MsbName { get; set; }

        public string ExternalFileName { get; set; }

        public string Regexp { get; set; }

        public string MsbId { get; set; }

        public DateTime Timestamp { get; set; }

        public string Creator { get; set; }

        public string Version { get; set; }
    }
}
