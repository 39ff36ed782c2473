/*
 * Stored XSL transformation: name, description, stylesheet text, and the file name given to its
 * output.
 */
namespace Welvalia.MsgFinder.Common.Model.DTOs {
	public class XmlExportTransformationDto : BaseModelDto {
		public string Name { get; set; }
		public string Description { get; set; }
		public string Stylesheet { get; set; }
		public string ResultingFileName { get; set; }
	}
}
