/*
 * Checks whether a message type fits a link's Liuid and component. Each link node that is given
 * must share an ancestor or descendant line with at least one of the message type's nodes, and a
 * null node sets no limit.
 */
using Welvalia.MsgFinder.Common.Model.Entities;
using System.Data.Entity.Hierarchy;
using System.Linq;

namespace Welvalia.MsgFinder.API.Utility
{
    public class TaxonomyHelper
    {
        public static bool IsRelatedToTaxonomy(
            TMessageType messageType,
            TLiuid linkLiuid,
            TComponent linkComponent)
        {
            // If a node is given and the message type's collection is empty, Any returns false, so
            // the type does not match.
            return (linkLiuid == null || messageType.Liuids.Any(messageTypeLiuid => IsRelated(linkLiuid.HierarchyId, messageTypeLiuid.HierarchyId)))
                && (linkComponent == null || messageType.Components.Any(messageTypeComponent => IsRelated(linkComponent.HierarchyId, messageTypeComponent.HierarchyId)));
        }

        private static bool IsRelated(HierarchyId a, HierarchyId b)
        {
            return a.IsDescendantOf(b) || b.IsDescendantOf(a);
        }
    }
}
