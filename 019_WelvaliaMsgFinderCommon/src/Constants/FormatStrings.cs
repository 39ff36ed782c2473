/*
 * One custom date-time format string that uses a 24-hour clock (HH).
 */
namespace Welvalia.MsgFinder.Common.Constants {
	public class FormatStrings {
		public const string ForDateTime = "yyyy-MM-dd HH:mm:ss UTC";
	}
}
