/*
 * One flattened message type search hit: group and subgroup names, long code, texts with the
 * English name of their language, relevance flags and linked tips.
 */
namespace Welvalia.MsgFinder.Common.Model.DTOs {
	public class MessageTypeSearchResultDto {
		public int Id { get; set; }
		public string Group { get; set; }
		public string Subgroup { get; set; }
		public long Code { get; set; }
		public string ActivationText { get; set; }
		public string DeactivationText { get; set; }
		public string LanguageEnglishName { get; set; }
		public bool IsServiceRelevant { get; set; }
		public bool IsOperationRelevant { get; set; }
		public LinkedTipDto[] LinkedTips { get; set; }
	}
}
