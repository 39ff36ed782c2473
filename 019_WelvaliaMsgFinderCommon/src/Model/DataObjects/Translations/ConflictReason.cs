/*
 * Why a translation was not imported: a newer source version, a missing item, or an empty text.
 */
namespace Welvalia.MsgFinder.Common.Model.DataObjects.Translations {
	public enum ConflictReason {
		SourceHigherVersion,
		NonExistingItem,
		EmptyOrMissingTranslation
	}
}
