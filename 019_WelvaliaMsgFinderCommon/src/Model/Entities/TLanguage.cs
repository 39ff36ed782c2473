/*
 * Language reference row with required display names in several forms, a controller name, an ISO
 * code and a locale, plus collections of every per-language row: message texts, tip texts,
 * semantic, tip type and workflow status names, and export template links.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Welvalia.MsgFinder.Common.Model.Entities
{
    [Table("data.tLanguage")]
    public class TLanguage : LiMsgBaseEntity
    {
        [Required]
        [StringLength(40)]
        public string Name { get; set; }

        [Required]
        [StringLength(40)]
        public string ControllerName { get; set; }

        [Required]
        [StringLength(20)]
        public string GermanName { get; set; }

        [Required]
        [StringLength(20)]
        public string EnglishName { get; set; }

        [Required]
        [StringLength(20)]
        public string NativeName { get; set; }

        /// <summary>
        /// At most three characters, so a code such as "deu" fits but any longer value fails
        /// validation.
        /// </summary>
        [Required]
        [StringLength(3)]
        public string IsoCode { get; set; }

        [Required]
        [StringLength(10)]
        public string Locale { get; set; }

        public virtual ICollection<RTExportTemplateLanguage> ExportTemplateLanguages { get; set; }

        public virtual ICollection<TMessageText> MessageTexts { get; set; }

        public virtual ICollection<TSemanticName> SemanticNames { get; set; }

        public virtual ICollection<TTipText> TipTexts { get; set; }

        public virtual ICollection<TTipTypeName> TipTypeNames { get; set; }

        public virtual ICollection<TWorkflowStatusName> WorkflowStatusNames { get; set; }

        /// <summary>
        /// Empty sets let a new language receive texts and names at once without null checks.
        /// </summary>
        public TLanguage()
        {
            ExportTemplateLanguages = new HashSet<RTExportTemplateLanguage>();
            MessageTexts = new HashSet<TMessageText>();
            SemanticNames = new HashSet<TSemanticName>();
            TipTexts = new HashSet<TTipText>();
            TipTypeNames = new HashSet<TTipTypeName>();
            WorkflowStatusNames = new HashSet<TWorkflowStatusName>();
        }
    }
}
