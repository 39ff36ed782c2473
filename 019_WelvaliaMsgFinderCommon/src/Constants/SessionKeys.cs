/*
 * Empty container class for session key constants; it declares no members.
 */
namespace Welvalia.MsgFinder.Common.Constants {
	public class SessionKeys {
	}
}
