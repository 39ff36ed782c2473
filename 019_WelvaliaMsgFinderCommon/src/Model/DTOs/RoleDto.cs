/*
 * Role with a name, a description and its permissions as an integer id array.
 */
namespace Welvalia.MsgFinder.Common.Model.DTOs {
	public class RoleDto : BaseModelDto {
		public string Name { get; set; }
		public string Description { get; set; }
		public int[] Permissions { get; set; }
	}
}
