/*
 * Message group with its subgroups and an optional byte master code.
 */
namespace Welvalia.MsgFinder.Common.Model.DTOs {
	public class GroupDto : BaseModelDto {
		public string Name { get; set; }
		public SubgroupDto[] Subgroups { get; set; }
		public byte? MasterGroupCode { get; set; }
	}
}
