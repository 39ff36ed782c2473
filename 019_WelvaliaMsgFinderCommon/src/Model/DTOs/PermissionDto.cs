/*
 * Permission record with a string code, a name, a description and a permanence flag.
 */
namespace Welvalia.MsgFinder.Common.Model.DTOs {
	public class PermissionDto : BaseModelDto {
		public string Code { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public bool IsPermanent { get; set; }
	}
}
