/*
 * Holds a current and a new Liuid/component id pair; every id is nullable.
 */
namespace Welvalia.MsgFinder.Common.Model.DTOs {
	public class TaxonomyReassignmentDto {
		public int? CurrentLiuidId { get; set; }
		public int? CurrentComponentId { get; set; }
		public int? NewLiuidId { get; set; }
		public int? NewComponentId { get; set; }
	}
}
