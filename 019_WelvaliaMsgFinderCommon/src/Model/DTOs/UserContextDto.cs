/*
 * Current user's name and permissions, all as strings.
 */
using Welvalia.MsgFinder.Common.Constants;

namespace Welvalia.MsgFinder.Common.Model.DTOs {
	public class UserContextDto {
		public string Name { get; set; }
		public string[] Permissions { get; set; }
	}
}
