/*
 * Application-wide default constants: English for the interface, export and external language, a
 * page size of 50, and an export file extension.
 */
namespace Welvalia.MsgFinder.Common.Constants {
	public class Defaults {
		public const SupportedUILanguages UILanguage = SupportedUILanguages.English;
		public const SupportedUILanguages ExportLanguage = SupportedUILanguages.English;
		public const SupportedUILanguages ExternalLanguage = SupportedUILanguages.English;
		public const int PageSize = 50;
		public const string ExportFileExtension = "txt";
	}
}
