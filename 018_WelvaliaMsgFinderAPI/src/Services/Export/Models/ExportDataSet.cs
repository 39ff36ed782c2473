/*
 * Carries the message types, tips and their links as lists that together make up the data of one
 * export.
 */
using System.Collections.Generic;

namespace Welvalia.MsgFinder.API.Services.Export.Models
{
    public class ExportDataSet
    {
        public IList<MessageType> MessageTypes { get; set; }

        public IList<Tip> Tips { get; set; }

        public IList<MessageTypeTip> MessageTypeTips { get; set; }
    }
}
