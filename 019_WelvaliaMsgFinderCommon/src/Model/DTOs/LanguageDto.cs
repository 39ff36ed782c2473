/*
 * Language record with display, English and native names, an ISO code and a locale string.
 */
namespace Welvalia.MsgFinder.Common.Model.DTOs {
	public class LanguageDto : BaseModelDto {
		public string Name { get; set; }
		public string EnglishName { get; set; }
		public string NativeName { get; set; }
		public string IsoCode { get; set; }
		public string Locale { get; set; }
	}
}
