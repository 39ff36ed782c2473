/*
 * Tip payload with its tip type id, an optional first text and first message type link, and a
 * taxonomy-link flag.
 */
namespace Welvalia.MsgFinder.Common.Model.DTOs {
	public class TipDto : BaseModelDto {
		public int TipTypeId { get; set; }
		public string TextForSession { get; set; }
		public FirstTipTextDto FirstTipText { get; set; }
		public FirstMessageTypeTipDto FirstMessageTypeTip { get; set; }

		public bool IgnoreUnrelatedTaxonomyLinks { get; set; }
	}
}
