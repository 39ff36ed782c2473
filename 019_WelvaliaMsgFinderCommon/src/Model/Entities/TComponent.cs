/*
 * Taxonomy node whose tips, message types and export filters are its own navigation collections;
 * AbstractMessageTypes hands back the same MessageTypes instance, so base-class code sees this
 * node's message types.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Welvalia.MsgFinder.Common.Model.Entities
{
    [Table("data.tComponent")]
    public class TComponent : TTaxonomyItem
    {
        public override ICollection<TMessageTypeTip> MessageTypeTips { get; set; }

        public virtual ICollection<TMessageType> MessageTypes { get; set; }

        public override ICollection<TMessageType> AbstractMessageTypes
        {
            get { return MessageTypes; }
        }

        public override ICollection<TExportTemplateFilter> ExportTemplateFilters { get; set; }

        /// <summary>
        /// Empty sets let new instances take related rows without null checks.
        /// </summary>
        public TComponent()
        {
            MessageTypeTips = new HashSet<TMessageTypeTip>();
            MessageTypes = new HashSet<TMessageType>();
            ExportTemplateFilters = new HashSet<TExportTemplateFilter>();
        }
    }
}
