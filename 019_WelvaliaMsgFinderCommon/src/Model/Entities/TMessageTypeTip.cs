/*
 * Attaches a tip to a message type with a byte Priority from 0 to 255, optionally tied to one
 * component or one liuid through nullable ids.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Welvalia.MsgFinder.Common.Model.Entities
{
    [Table("data.tMessageTypeTip")]
    public class TMessageTypeTip : LiMsgBaseEntity
    {
        public int MessageTypeId { get; set; }

        public int TipId { get; set; }

        public byte Priority { get; set; }

        public int? ComponentId { get; set; }

        public int? LiuidId { get; set; }

        public virtual TMessageType MessageType { get; set; }

        public virtual TTip Tip { get; set; }

        public virtual TLiuid Liuid { get; set; }

        public virtual TComponent Component { get; set; }
    }
}
