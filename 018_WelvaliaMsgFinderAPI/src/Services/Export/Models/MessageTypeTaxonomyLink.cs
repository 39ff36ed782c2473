/*
 * Pairs a message type id with a taxonomy item id, describing one link.
 */
namespace Welvalia.MsgFinder.API.Services.Export.Models
{
    public class MessageTypeTaxonomyLink
    {
        public int MessageTypeId { get; set; }
        public int TaxonomyItemId { get; set; }
    }
}
