/*
 * Translation export request given by ids; TranslationsExportParameters holds the template and
 * source language as entities instead.
 */
namespace Welvalia.MsgFinder.Common.Model.DTOs {
	public class TranslationsExportParametersDto {
		public int ExportTemplateId { get; set; }
		public int SourceLanguageId { get; set; }
		public bool IncludeQuestionableTextInTarget { get; set; }
		public bool IncludeAllTextsInExport { get; set; }
	}
}
