/*
 * Describes one message type for export: its code in numeric and hex-string form, its group and
 * subgroup names, its relevance flags, its texts and its taxonomy links.
 */
using System;
using System.Collections.Generic;

namespace Welvalia.MsgFinder.API.Services.Export.Models
{
    public class MessageType
    {
        public int Id { get; set; }

        public DateTime ModifiedAt { get; set; }

        public string ModifiedBy { get; set; }

        public int MessageSubgroupId { get; set; }

        public string MessageGroupName { get; set; }

        public string MessageSubgroupName { get; set; }

        public long Code { get; set; }

        public int? Spn { get; set; }

        public byte? Fmi { get; set; }

        /// <summary>
        /// TextExportHelper.GetMessageTypeCode returns this string unless decimal output is
        /// requested, in which case it uses Code.
        /// </summary>
        public string CodeAsHexString { get; set; }

        public bool IsOperationRelevant { get; set; }

        public bool IsServiceRelevant { get; set; }

        public string DefineName { get; set; }

        public IList<MessageText> MessageTexts { get; set; }

        /// <summary>
        /// Both link lists use the same link type, which holds only the message type id and a
        /// taxonomy item id.
        /// </summary>
        public IList<MessageTypeTaxonomyLink> MessageTypeLiuids { get; set; }

        public IList<MessageTypeTaxonomyLink> MessageTypeComponents { get; set; }
    }
}
