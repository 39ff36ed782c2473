/*
 * Stored export setup: a named template with two flags that limit it to service or operation
 * relevant message types, optional file extensions, an optional default XML transformation, and
 * the filters, languages, tip types and users that refer to it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Welvalia.MsgFinder.Common.Model.Entities
{
    [Table("data.tExportTemplate")]
    public class TExportTemplate : LiMsgBaseEntity
    {

        [Required]
        [StringLength(255)]
        public string Name { get; set; }

        [StringLength(1000)]
        public string Description { get; set; }

        [Required]
        public bool IsLimitedToServiceRelevantMessageTypes { get; set; }

        [Required]
        public bool IsLimitedToOperationRelevantMessageTypes { get; set; }

        /// <summary>
        /// Up to ten characters each, and both extensions are optional.
        /// </summary>
        [StringLength(10)]
        public string MessageFileExtension { get; set; }

        [StringLength(10)]
        public string TipFileExtension { get; set; }

        /// <summary>
        /// Nullable, so a template may have no default transformation, in which case
        /// DefaultXmlExportTransformation stays null.
        /// </summary>
        public int? DefaultXmlExportTransformationId { get; set; }

        public virtual TXmlExportTransformation DefaultXmlExportTransformation { get; set; }

        public virtual ICollection<TExportTemplateFilter> ExportTemplateFilters { get; set; }

        public virtual ICollection<RTExportTemplateLanguage> ExportTemplateLanguages { get; set; }

        public virtual ICollection<RTExportTemplateTipType> ExportTemplateTipTypes { get; set; }

        public virtual ICollection<TUser> Users { get; set; }

        /// <summary>
        /// Starts every collection as an empty set so a new template can be filled before it is
        /// saved.
        /// </summary>
        public TExportTemplate()
        {
            ExportTemplateFilters = new HashSet<TExportTemplateFilter>();
            ExportTemplateLanguages = new HashSet<RTExportTemplateLanguage>();
            ExportTemplateTipTypes = new HashSet<RTExportTemplateTipType>();
            Users = new HashSet<TUser>();
        }
    }
}
