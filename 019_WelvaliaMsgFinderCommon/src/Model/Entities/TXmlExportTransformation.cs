/*
 * Stored XML transformation: an optional name and description, the stylesheet kept as raw bytes
 * with no length limit in the mapping, the resulting file name, and the export templates linked to
 * it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Welvalia.MsgFinder.Common.Model.Entities
{
    [Table("data.tXmlExportTransformation")]
    public class TXmlExportTransformation : LiMsgBaseEntity
    {
        [StringLength(255)]
        public string Name { get; set; }

        [StringLength(1000)]
        public string Description { get; set; }

        public byte[] Stylesheet { get; set; }

        [StringLength(255)]
        public string ResultingFileName { get; set; }

        public virtual ICollection<TExportTemplate> ExportTemplates { get; set; }

        public TXmlExportTransformation()
        {
            ExportTemplates = new HashSet<TExportTemplate>();
        }
    }
}
