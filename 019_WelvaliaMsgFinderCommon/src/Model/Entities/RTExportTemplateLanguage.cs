/*
 * Link row pairing an export template with a language, held as two foreign key ids plus matching
 * navigation properties.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Welvalia.MsgFinder.Common.Model.Entities
{
    [Table("data.rtExportTemplateLanguage")]
    public class RTExportTemplateLanguage : LiMsgBaseEntity
    {
        public int ExportTemplateId { get; set; }

        public int LanguageId { get; set; }

        public virtual TExportTemplate ExportTemplate { get; set; }

        public virtual TLanguage Language { get; set; }
    }
}
