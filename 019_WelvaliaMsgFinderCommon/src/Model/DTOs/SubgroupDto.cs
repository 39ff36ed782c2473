/*
 * Message subgroup settings: owning group id, define-name and DTC switches, an optional byte
 * master code, and a long code range bounded by MinMessageTypeCode and MaxMessageTypeCode.
 */
namespace Welvalia.MsgFinder.Common.Model.DTOs {
	public class SubgroupDto : BaseModelDto {
		public string Name { get; set; }

		public int MessageGroupId { get; set; }

		public bool IsDefineNameUsed { get; set; }
		public bool IsDefineNameMandatory { get; set; }
		public byte? MasterSubGroupCode { get; set; }
		public bool IsDtcUsed { get; set; }
		public bool IsNewMessageTypeProhibited { get; set; }
		public bool UseFirstGapForNextMessageType { get; set; }
		public long MinMessageTypeCode { get; set; }
		public long MaxMessageTypeCode { get; set; }
	}
}
