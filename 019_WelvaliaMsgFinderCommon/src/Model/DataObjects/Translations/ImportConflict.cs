namespace Welvalia.MsgFinder.Common.Model.DataObjects.Translations {
	/// <summary>
	/// Pairs an entity with the reason its translation was rejected.
	/// </summary>
	public class ImportConflict {
		public EntityIdentifier Identifier { get; set; }

		/// <summary>
		/// Information about why this translation couldn't be imported.
		/// </summary>
		public ConflictReason Reason { get; set; }
	}
}
