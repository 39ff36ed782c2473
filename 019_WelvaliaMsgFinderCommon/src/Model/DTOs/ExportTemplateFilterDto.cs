/*
 * One export template filter; each criterion is a nullable id, so an unset criterion stays null.
 */
namespace Welvalia.MsgFinder.Common.Model.DTOs {
	public class ExportTemplateFilterDto : BaseModelDto {
		public int? MessageGroupId { get; set; }
		public int? MessageSubgroupId { get; set; }
		public int? LiuidId { get; set; }
		public int? ComponentId { get; set; }
	}
}
