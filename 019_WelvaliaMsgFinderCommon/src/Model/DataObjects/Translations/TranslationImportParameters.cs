/*
 * Options for a translation import: simulate only, use all translations, how to treat version
 * conflicts, missing items and missing translations, plus the raw content.
 */
namespace Welvalia.MsgFinder.Common.Model.DataObjects.Translations {
	public class TranslationImportParameters {
		public bool SimulateOnly { get; set; }
		public bool UseAllTranslations { get; set; }
		public bool SkipVersionConflicts { get; set; }
		public bool OverwriteVersionConflicts { get; set; }
		public bool SkipMissingItems { get; set; }
		public bool SkipMissingTranslations { get; set; }
		public string Content { get; set; }
	}
}
