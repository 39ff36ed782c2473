/*
 * Second grouping level under a TMessageGroup, carrying a name, several boolean settings, an
 * optional master code and a range of message type codes, plus the message types and export
 * filters that refer to it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Welvalia.MsgFinder.Common.Model.Entities
{
    [Table("data.tMessageSubgroup")]
    public class TMessageSubgroup : LiMsgBaseEntity
    {
        public int MessageGroupId { get; set; }

        [Required]
        [StringLength(40)]
        public string Name { get; set; }

        public bool IsDefineNameUsed { get; set; }

        public bool IsDtcUsed { get; set; }

        public bool IsDefineNameMandatory { get; set; }

        public bool IsNewMessageTypeProhibited { get; set; }

        public bool UseFirstGapForNextMessageType { get; set; }

        /// <summary>
        /// Both bounds are long, like TMessageType.Code; the entity itself keeps no rule between
        /// the two bounds or between them and the codes of its message types.
        /// </summary>
        public long MinMessageTypeCode { get; set; }

        public long MaxMessageTypeCode { get; set; }

        public byte? MasterSubGroupCode { get; set; }

        public virtual ICollection<TExportTemplateFilter> ExportTemplateFilters { get; set; }

        public virtual TMessageGroup MessageGroup { get; set; }

        public virtual ICollection<TMessageType> MessageTypes { get; set; }

        public TMessageSubgroup()
        {
            ExportTemplateFilters = new HashSet<TExportTemplateFilter>();
            MessageTypes = new HashSet<TMessageType>();
        }
    }
}
