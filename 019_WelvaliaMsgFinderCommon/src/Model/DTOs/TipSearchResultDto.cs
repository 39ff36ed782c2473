/*
 * One tip search hit: id, tip type, text and the message types linked to it.
 */
namespace Welvalia.MsgFinder.Common.Model.DTOs {
	public class TipSearchResultDto {
		public int Id { get; set; }
		public int TipTypeId { get; set; }
		public string Text { get; set; }
		public LinkedMessageTypeDto[] LinkedMessageTypes { get; set; }
	}
}
