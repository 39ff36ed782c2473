/*
 * A name paired with the English name of its language.
 */
namespace Welvalia.MsgFinder.Common.Model.DTOs {
	public class LocalizedNameDto {
		public string LanguageEnglishName { get; set; }
		public string Name { get; set; }
	}
}
