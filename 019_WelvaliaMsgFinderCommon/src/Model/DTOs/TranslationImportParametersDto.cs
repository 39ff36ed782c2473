/*
 * Transfer form of TranslationImportParameters with the same flags and content; each boolean
 * switch defaults to false when omitted.
 */
namespace Welvalia.MsgFinder.Common.Model.DTOs {
	public class TranslationImportParametersDto {
		public bool SimulateOnly { get; set; }
		public bool UseAllTranslations { get; set; }
		public bool SkipVersionConflicts { get; set; }
		public bool OverwriteVersionConflicts { get; set; }
		public bool SkipMissingItems { get; set; }
		public bool SkipMissingTranslations { get; set; }
		public string Content { get; set; }
	}
}
