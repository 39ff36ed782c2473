/*
 * Transfer copy of TranslationTextCompleteness: expected, existing and questionable text counts,
 * plus type and tip counts.
 */
namespace Welvalia.MsgFinder.Common.Model.DTOs {
	public class TranslationTextsCompletenessDto {
		public int ExpectedTextsCount { get; set; }
		public int TypesCount { get; set; }
		public int TipsCount { get; set; }
		public int ExistingTextsCount { get; set; }
		public int QuestionableTextsCount { get; set; }
	}
}
