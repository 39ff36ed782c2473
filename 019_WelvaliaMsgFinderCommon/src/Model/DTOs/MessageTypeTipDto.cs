/*
 * One link between a message type and a tip, with a byte priority, at most one Liuid and one
 * component, and optional nested objects.
 */
namespace Welvalia.MsgFinder.Common.Model.DTOs {
	public class MessageTypeTipDto : BaseModelDto {
		public int MessageTypeId { get; set; }
		public int TipId { get; set; }
		public byte Priority { get; set; }
		public int? LinkedLiuid { get; set; }
		public int? LinkedComponent { get; set; }

		public MessageTypeDto MessageType { get; set; }
		public TipDto Tip { get; set; }
	}
}
