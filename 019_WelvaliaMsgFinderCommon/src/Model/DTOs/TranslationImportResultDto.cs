/*
 * Flattened form of TranslationImportResult: each identifier list becomes a string array,
 * conflicts appear as three separate arrays instead of one list with reasons, and the languages
 * and error are strings.
 */
namespace Welvalia.MsgFinder.Common.Model.DTOs {
	public class TranslationImportResultDto {
		public string SourceLanguage { get; set; }
		public string TargetLanguage { get; set; }
		public string[] NotMarkedForTranslation { get; set; }
		public string[] Created { get; set; }
		public string[] Changed { get; set; }
		public string[] Unchanged { get; set; }
		public string[] ConflictedInvalid { get; set; }
		public string[] ConflictedMissing { get; set; }
		public string[] ConflictedVersion { get; set; }
		public string Error { get; set; }
	}
}
