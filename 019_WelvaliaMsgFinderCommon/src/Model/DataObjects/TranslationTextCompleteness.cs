/*
 * Counts that describe translation coverage: expected, existing and questionable texts, plus the
 * numbers of message types and tips.
 */
namespace Welvalia.MsgFinder.Common.Model.DataObjects {
	public class TranslationTextCompleteness {
		public int ExpectedTextsCount { get; set; }
		public int TypesCount { get; set; }
		public int TipsCount { get; set; }
		public int ExistingTextsCount { get; set; }
		public int QuestionableTextsCount { get; set; }
	}
}
