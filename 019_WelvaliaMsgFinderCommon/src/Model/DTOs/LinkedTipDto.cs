/*
 * Tip summary attached to a message type search result: id, text and tip type id.
 */
namespace Welvalia.MsgFinder.Common.Model.DTOs {
	public class LinkedTipDto {
		public int Id { get; set; }
		public string Text { get; set; }
		public int TipTypeId { get; set; }
	}
}
