/*
 * Resolved translation export options: the export template and source language as entities, plus
 * two inclusion flags.
 */
using Welvalia.MsgFinder.Common.Model.Entities;

namespace Welvalia.MsgFinder.Common.Model.DataObjects.Translations {
	public class TranslationsExportParameters {
		public TExportTemplate ExportTemplate { get; set; }
		public TLanguage SourceLanguage { get; set; }
		public bool IncludeQuestionableTextInTarget { get; set; }
		public bool IncludeAllTextsInExport { get; set; }
	}
}
