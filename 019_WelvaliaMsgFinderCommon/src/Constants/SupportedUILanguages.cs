/*
 * Languages the user interface supports: English (value 0) and German (value 1).
 */
namespace Welvalia.MsgFinder.Common.Constants {
	public enum SupportedUILanguages {
		English, German
	}
}
