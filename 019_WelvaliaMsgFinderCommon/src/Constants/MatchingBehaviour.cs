/*
 * Two-value enum, All or Any, that selects a matching mode; All has the value 0.
 */
namespace Welvalia.MsgFinder.Common.Constants {
	public enum MatchingBehaviour {
		All, Any
	}
}
