/*
 * Value that identifies a tip by id, or a message type by group, subgroup and code, without
 * relying on database keys; it can only be created through two factory methods.
 */
using System;

namespace Welvalia.MsgFinder.Common.Model.DataObjects.Translations {
	/// <summary>
	/// Identifies an entity in a non-ambiguous way, regardless of its primary key in our database.
	/// </summary>
	public class EntityIdentifier {
		public EntityType Type { get; private set; }

		public int TipId { get; private set; }

		public string MessageGroup { get; private set; }
		public string MessageSubgroup { get; private set; }
		public long MessageCode { get; private set; }

		/// <summary>
		/// Setters are private, so these factories are the only way to build an instance; fields
		/// that belong to the other kind keep their defaults, for example TipId stays 0 for a
		/// message type.
		/// </summary>
		public static EntityIdentifier ForTip(int id) => new EntityIdentifier {
			Type = EntityType.Tip,
			TipId = id
		};

		public static EntityIdentifier ForMessageType(string group, string subgroup, long code) => new EntityIdentifier {
			Type = EntityType.MessageType,
			MessageGroup = group,
			MessageSubgroup = subgroup,
			MessageCode = code
		};

		/// <summary>
		/// Example: ForMessageType("A","B",12) gives "Message type (A:B:12)" and ForTip(7) gives
		/// "Tip 7". Equals is not overridden, so two identifiers are compared by reference.
		/// </summary>
		public override string ToString() {
			if(Type == EntityType.MessageType)
				return $"Message type ({MessageGroup}:{MessageSubgroup}:{MessageCode})";
			return $"Tip {TipId}";
		}
	}
}
