/*
 * Flattened message type listed under a tip: id, group and subgroup names, long code, int priority
 * and both texts.
 */
namespace Welvalia.MsgFinder.Common.Model.DTOs {
	public class LinkedMessageTypeDto {
		public int Id { get; set; }
		public string Group { get; set; }
		public string Subgroup { get; set; }
		public long Code { get; set; }
		public int Priority { get; set; }
		public string ActivationText { get; set; }
		public string DeactivationText { get; set; }
	}
}
