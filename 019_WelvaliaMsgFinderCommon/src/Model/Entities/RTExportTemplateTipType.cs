/*
 * Link row pairing an export template with a tip type, held as two foreign key ids plus their
 * navigations.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Welvalia.MsgFinder.Common.Model.Entities
{
    [Table("data.rtExportTemplateTipType")]
    public class RTExportTemplateTipType : LiMsgBaseEntity
    {
        public int ExportTemplateId { get; set; }

        public int TipTypeId { get; set; }

        public virtual TExportTemplate ExportTemplate { get; set; }

        public virtual TTipType TipType { get; set; }
    }
}
