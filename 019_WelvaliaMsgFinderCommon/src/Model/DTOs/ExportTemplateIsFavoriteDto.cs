/*
 * Pairs an export template id with a favorite flag.
 */
namespace Welvalia.MsgFinder.Common.Model.DTOs {
	public class ExportTemplateIsFavoriteDto {
		public int TemplateId { get; set; }
		public bool IsFavorite { get; set; }
	}
}
