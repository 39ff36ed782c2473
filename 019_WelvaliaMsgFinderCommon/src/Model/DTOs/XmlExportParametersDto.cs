/*
 * XML export request: required template id and type, plus an optional stored transformation id or
 * inline XSL stylesheet, and a file name.
 */
using System.ComponentModel.DataAnnotations;

namespace Welvalia.MsgFinder.Common.Model.DTOs {
	public class XmlExportParametersDto {
		[Required]
		public int? ExportTemplateId { get; set; }
		[Required]
		public string Type { get; set; }

		public int? XmlTransformationId { get; set; }
		public string XslTransformation { get; set; }

		public string Filename { get; set; }
	}
}
