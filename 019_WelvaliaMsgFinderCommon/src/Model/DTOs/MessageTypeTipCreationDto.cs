/*
 * Creation request that links a message type and a tip; its taxonomy links are arrays of nullable
 * ids, unlike the single values in MessageTypeTipDto.
 */
namespace Welvalia.MsgFinder.Common.Model.DTOs {
	public class MessageTypeTipCreationDto : BaseModelDto {
		public int MessageTypeId { get; set; }
		public int TipId { get; set; }
		public byte Priority { get; set; }
		public int?[] LinkedLiuids { get; set; }
		public int?[] LinkedComponents { get; set; }

		public MessageTypeDto MessageType { get; set; }
		public TipDto Tip { get; set; }

		public bool IgnoreUnrelatedTaxonomyLinks { get; set; }
	}
}
