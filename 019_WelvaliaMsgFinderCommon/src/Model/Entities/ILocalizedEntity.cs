/*
 * Entity tied to one language, held both as an id and as a TLanguage object.
 */
namespace Welvalia.MsgFinder.Common.Model.Entities {
	public interface ILocalizedEntity {
		int LanguageId { get; set; }
		TLanguage Language { get; set; }
	}
}
