namespace Welvalia.MsgFinder.Common.Model.DataObjects.Translations {
	/// <summary>
	/// Lets the import result record message types and tips alike.
	/// </summary>
	public interface IEntity {
		/// <summary>
		/// Non-ambiguous identifier of a tip or a message type, independent from their database ID.
		/// </summary>
		EntityIdentifier Identifier { get; }
	}
}
