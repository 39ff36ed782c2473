/*
 * Decides whether a message type or tip falls under a liuid and component filter by comparing
 * their HierarchyId positions.
 */
using System.Linq;
using System.Data.Entity.Hierarchy;
using Welvalia.MsgFinder.Common.Model.Entities;

namespace Welvalia.MsgFinder.Common.Utility
{
    public static class TaxonomyHelper
    {
        public static bool IsRelatedToTaxonomy(this TMessageType messageType, TLiuid liuid, TComponent component)
        {
            // A null filter imposes nothing; otherwise at least one of the message type's liuids
            // and one of its components must relate, and both conditions must hold.
            return (liuid == null || messageType.Liuids.Any(messageTypeLiuid => IsRelated(liuid.HierarchyId, messageTypeLiuid.HierarchyId))) 
                && (component == null || messageType.Components.Any(messageTypeComponent => IsRelated(component.HierarchyId, messageTypeComponent.HierarchyId)));
        }

        private static bool IsRelated(HierarchyId a, HierarchyId b)
        {
            // Two positions relate when either descends from the other, and a null on either side
            // counts as unrelated.
            return a != null && b != null && (a.IsDescendantOf(b) || b.IsDescendantOf(a));
        }

        public static bool IsRelatedToTaxonomy(this TMessageTypeTip messageTypeTip, TLiuid liuid, TComponent component)
        {
            // A tip has a single liuid and component, so a tip missing one of these fails any
            // non-null filter on it.
            if (liuid == null || IsRelated(liuid.HierarchyId, messageTypeTip.Liuid?.HierarchyId))
            {
                return component == null || IsRelated(component.HierarchyId, messageTypeTip.Component?.HierarchyId);
            }
            
            return false;
        }
    }
}
