/*
 * Distinguishes message types (0) from tips (1) in EntityIdentifier.
 */
namespace Welvalia.MsgFinder.Common.Model.DataObjects.Translations {
	public enum EntityType {
		MessageType,
		Tip
	}
}
