/*
 * Attaches a semantic to a message type at a Position, with a required conversion and an optional
 * URL, each up to 255 characters.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Welvalia.MsgFinder.Common.Model.Entities
{
    [Table("data.tMessageTypeSemantic")]
    public class TMessageTypeSemantic : LiMsgBaseEntity
    {
        public int MessageTypeId { get; set; }

        public int SemanticId { get; set; }

        /// <summary>
        /// Held as a short, so values stay between -32768 and 32767.
        /// </summary>
        public short Position { get; set; }

        [Required]
        [StringLength(255)]
        public string Conversion { get; set; }

        [StringLength(255)]
        public string Url { get; set; }

        public virtual TMessageType MessageType { get; set; }

        public virtual TSemantic Semantic { get; set; }
    }
}
