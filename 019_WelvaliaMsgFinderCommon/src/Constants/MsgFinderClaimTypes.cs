/*
 * URI-style claim type names for the user's name claim and permissions claim.
 */
namespace Welvalia.MsgFinder.Common.Constants {
	public class MsgFinderClaimTypes {
		public const string Name = "http://welvalia.com/msgfinder/claims/name";
		public const string Permissions = "http://welvalia.com/msgfinder/claims/permissions";
	}
}
