/*
 * Tip category with a required code of up to forty characters and an optional numeric level,
 * owning its tips, its localized names and its export template links.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Welvalia.MsgFinder.Common.Model.Entities
{
    [Table("data.tTipType")]
    public class TTipType : LiMsgBaseEntity
    {
        [Required]
        [StringLength(40)]
        public string Code { get; set; }
        public int? Level { get; set; }

        public virtual ICollection<RTExportTemplateTipType> ExportTemplateTipTypes { get; set; }

        public virtual ICollection<TTip> Tips { get; set; }

        public virtual ICollection<TTipTypeName> TipTypeNames { get; set; }

        /// <summary>
        /// Collections start as empty sets, so new instances expose no null navigations.
        /// </summary>
        public TTipType()
        {
            ExportTemplateTipTypes = new HashSet<RTExportTemplateTipType>();
            Tips = new HashSet<TTip>();
            TipTypeNames = new HashSet<TTipTypeName>();
        }
    }
}
