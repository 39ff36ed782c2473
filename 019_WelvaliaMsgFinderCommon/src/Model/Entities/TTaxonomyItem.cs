/*
 * Abstract base of tree-shaped taxonomy rows such as TComponent and TLiuid, placed by a
 * HierarchyId with a database-computed level; subclasses supply the mapped collections and expose
 * their message types through AbstractMessageTypes.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Hierarchy;

namespace Welvalia.MsgFinder.Common.Model.Entities
{
    public abstract class TTaxonomyItem : LiMsgBaseEntity
    {
        private HierarchyId _hierarchyId;

        public HierarchyId HierarchyId
        {
            // An unset or null value reads as the root node, so this getter never returns null;
            // ParentHierarchyId has no such fallback.
            get { return _hierarchyId ?? HierarchyId.GetRoot(); }
            set { _hierarchyId = value; }
        }

        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public short HierarchyLevel { get; set; }

        public HierarchyId ParentHierarchyId { get; set; }

        [Required]
        [StringLength(40)]
        public string Name { get; set; }

        public string FullPath { get; set; }

        public bool IsDeprecated { get; set; }

        public abstract ICollection<TMessageTypeTip> MessageTypeTips { get; set; }

        [NotMapped]
        public abstract ICollection<TMessageType> AbstractMessageTypes { get; }

        public abstract ICollection<TExportTemplateFilter> ExportTemplateFilters { get; set; }
    }
}
