/*
 * User with AdName, plus permission ids and role ids as integer arrays.
 */
namespace Welvalia.MsgFinder.Common.Model.DTOs {
	public class UserDto : BaseModelDto {
		public string AdName { get; set; }
		public int[] Permissions { get; set; }
		public int[] Roles { get; set; }
	}
}
