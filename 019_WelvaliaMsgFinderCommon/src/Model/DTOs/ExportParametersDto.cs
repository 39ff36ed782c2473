/*
 * Request parameters for an export; only the template id and the type are validated as required,
 * and the other nullable fields are optional switches.
 */
using Welvalia.MsgFinder.Common.Constants;
using System.ComponentModel.DataAnnotations;

namespace Welvalia.MsgFinder.Common.Model.DTOs {
	public class ExportParametersDto {
		/// <summary>
		/// Nullable so that [Required] can reject a missing value; a plain int would default to 0
		/// and always pass.
		/// </summary>
		[Required]
		public int? ExportTemplateId { get; set; }
		[Required]
		public string Type { get; set; }
		public string TextTypesForExport { get; set; }
		public bool? OutputDecimalCodes { get; set; }
		public int? Version { get; set; }
		public bool? UseSubstitutionLanguage { get; set; }
		public int? SubstitutionLanguageId { get; set; }
		public bool? TreatQuestionableTextsAsMissing { get; set; }
		public string Filename { get; set; }
		public string XslTransformation { get; set; }
	}
}
