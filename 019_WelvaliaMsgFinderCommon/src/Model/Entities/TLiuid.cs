/*
 * Taxonomy node in its own table with the same shape as TComponent: it supplies the base-class
 * collections, and AbstractMessageTypes returns the MessageTypes set itself rather than a copy.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Welvalia.MsgFinder.Common.Model.Entities
{
    [Table("data.tLiuid")]
    public class TLiuid : TTaxonomyItem
    {
        public override ICollection<TMessageTypeTip> MessageTypeTips { get; set; }

        public virtual ICollection<TMessageType> MessageTypes { get; set; }

        public override ICollection<TMessageType> AbstractMessageTypes
        {
            get { return MessageTypes; }
        }

        public override ICollection<TExportTemplateFilter> ExportTemplateFilters { get; set; }

        /// <summary>
        /// Empty sets keep the navigation collections non-null on new instances.
        /// </summary>
        public TLiuid()
        {
            MessageTypeTips = new HashSet<TMessageTypeTip>();
            MessageTypes = new HashSet<TMessageType>();
            ExportTemplateFilters = new HashSet<TExportTemplateFilter>();
        }
    }
}
