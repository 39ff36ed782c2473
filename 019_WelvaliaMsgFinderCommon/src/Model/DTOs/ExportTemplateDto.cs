/*
 * Export template definition: name, description, relevance limits, two file extensions, filters,
 * and included tip types and export languages given by id, plus a favorite flag.
 */
using Welvalia.MsgFinder.Common.Constants;
using System.ComponentModel.DataAnnotations;

namespace Welvalia.MsgFinder.Common.Model.DTOs {
	public class ExportTemplateDto : BaseModelDto {
		[Required]
		public string Name { get; set; }
		[StringLength(1000)]
		public string Description { get; set; }
		public bool IsLimitedToServiceRelevantMessageTypes { get; set; }
		public bool IsLimitedToOperationRelevantMessageTypes { get; set; }
		/// <summary>
		/// Required rejects null or empty, StringLength caps the value at 10 characters, and the
		/// pattern admits only ASCII letters and digits, so "txt" passes but ".txt" fails on the
		/// dot.
		/// </summary>
		[Required]
		[StringLength(10)]
		[RegularExpression("^[a-zA-Z0-9]*$")]
		public string MessageFileExtension { get; set; }
		/// <summary>
		/// Validated exactly like MessageFileExtension.
		/// </summary>
		[Required]
		[StringLength(10)]
		[RegularExpression("^[a-zA-Z0-9]*$")]
		public string TipFileExtension { get; set; }
		public ExportTemplateFilterDto[] Filters { get; set; }
		public int[] IncludedTipTypes { get; set; }
		public int[] ExportLanguages { get; set; }
		public bool IsFavorite { get; set; }
	}
}
