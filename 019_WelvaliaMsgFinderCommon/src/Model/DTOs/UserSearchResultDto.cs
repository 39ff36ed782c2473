/*
 * User search hit with id, AdName, name fields, email, and preferences held as a single string.
 */
namespace Welvalia.MsgFinder.Common.Model.DTOs {
	public class UserSearchResultDto {
		public int Id { get; set; }
		public string AdName { get; set; }
		public string Preferences { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string ShortName { get; set; }
		public string Email { get; set; }
	}
}
