/*
 * Top level of the message grouping: a required name of up to forty characters, an optional master
 * code, and the subgroups and export filters that point at it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Welvalia.MsgFinder.Common.Model.Entities
{
    [Table("data.tMessageGroup")]
    public class TMessageGroup : LiMsgBaseEntity
    {


        [Required]
        [StringLength(40)]
        public string Name { get; set; }

        /// <summary>
        /// Nullable byte, so the code lies between 0 and 255 or is absent.
        /// </summary>
        public byte? MasterGroupCode { get; set; }

        public virtual ICollection<TExportTemplateFilter> ExportTemplateFilters { get; set; }

        public virtual ICollection<TMessageSubgroup> MessageSubgroups { get; set; }

        public TMessageGroup()
        {
            ExportTemplateFilters = new HashSet<TExportTemplateFilter>();
            MessageSubgroups = new HashSet<TMessageSubgroup>();
        }
    }
}
