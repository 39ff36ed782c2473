/*
 * One message type row read from a translation file, carrying source and target versions and
 * texts; the target version is nullable.
 */
namespace Welvalia.MsgFinder.Common.Model.DataObjects.Translations {
	public class ParsedMessageText : IEntity {
		public string MessageGroup { get; set; }
		public string MessageSubgroup { get; set; }
		public long MessageCode { get; set; }
		public int SourceVersion { get; set; }
		public int? TargetVersion { get; set; }
		public string SourceActivationText { get; set; }
		public string TargetActivationText { get; set; }
		public string SourceDeactivationText { get; set; }
		public string TargetDeactivationText { get; set; }

		/// <summary>
		/// Builds a new EntityIdentifier on each read from the current group, subgroup and code, so
		/// an identifier captured earlier does not follow later edits.
		/// </summary>
		public EntityIdentifier Identifier => EntityIdentifier.ForMessageType(MessageGroup, MessageSubgroup, MessageCode);
	}
}
