/*
 * Collects the settings for one export run: template, export kind, version, code and text options,
 * substitution language, and the file name, extension and XSL stylesheet for file output.
 */
using Welvalia.MsgFinder.Common.Model.Entities;

namespace Welvalia.MsgFinder.API.Services.Export.Parameters
{
    public class ExportParameters
    {
        public TExportTemplate ExportTemplate { get; set; }

        public ExportType ExportType { get; set; }

        public int? Version { get; set; }

        public bool OutputDecimalCodes { get; set; }

        public bool ActivationTextsOnly { get; set; }
        public bool UseSubstitutionLanguage { get; set; }
        public TLanguage SubstitutionLanguage { get; set; }
        public bool TreatQuestionableTextsAsMissing { get; set; }

        public string Filename { get; set; }
        public string FileExtension { get; set; }
        public string XslTransformation { get; set; }
    }
}
