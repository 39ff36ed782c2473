using System;
using PersistentStorage.Enums;

namespace PersistentStorage.Models
{
    public class LogModel
    {
        public int Id { get; set; }

        public DateTime Date { get; set; }

        /// <summary>
        /// Type defaults to Download, the zero member, until it is set.
        /// </summary>
        public LogOperationTypeEnum Type { get; set; }

        public string OperationId { get; set; }

        public string Liuid { get; set; }

        public string LogFileName { get; set; }
    }
}
