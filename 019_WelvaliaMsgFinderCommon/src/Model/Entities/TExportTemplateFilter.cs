/*
 * One filter line of an export template: the template id is required, while the group, subgroup,
 * liuid and component ids are nullable, so a line may set any subset of them.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Welvalia.MsgFinder.Common.Model.Entities
{
    [Table("data.tExportTemplateFilter")]
    public class TExportTemplateFilter : LiMsgBaseEntity
    {
        public int ExportTemplateId { get; set; }

        /// <summary>
        /// A null id leaves the matching navigation empty.
        /// </summary>
        public int? MessageGroupId { get; set; }

        public int? MessageSubgroupId { get; set; }

        public int? LiuidId { get; set; }

        public int? ComponentId { get; set; }

        public virtual TMessageGroup MessageGroup { get; set; }

        public virtual TMessageSubgroup MessageSubgroup { get; set; }

        public virtual TExportTemplate ExportTemplate { get; set; }

        public virtual TLiuid Liuid { get; set; }

        public virtual TComponent Component { get; set; }
    }
}
