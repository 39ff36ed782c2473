using System.Collections.Generic;

namespace Welvalia.MsgFinder.Common.Model.Entities
{
    /// <summary>
    /// Interface of taxonomy item.
    /// </summary>
    public interface ITaxonomyItem
    {
        /// <summary>
        /// Collection of message type tips.
        /// </summary>
        ICollection<TMessageTypeTip> MessageTypeTips { get; set; }

        /// <summary>
        /// Collection of message types
        /// </summary>
        ICollection<TMessageType> MessageTypes { get; set; }

        /// <summary>
        /// Collection of export template filters.
        /// </summary>
        ICollection<TExportTemplateFilter> ExportTemplateFilters { get; set; }
    }
}
