/*
 * Message type payload: a long code, optional define name, Spn and Fmi, relevance flags, subgroup,
 * linked taxonomy ids and an optional first text.
 */
using System.ComponentModel.DataAnnotations;

namespace Welvalia.MsgFinder.Common.Model.DTOs {
	public class MessageTypeDto : BaseModelDto {
		[Required]
		public long? Code { get; set; }
		public string DefineName { get; set; }
		public int? Spn { get; set; }
		public int? Fmi { get; set; }
		/// <summary>
		/// Nullable bools with [Required] force the client to send an explicit true or false
		/// instead of silently defaulting to false.
		/// </summary>
		[Required]
		public bool? IsOperationRelevant { get; set; }
		[Required]
		public bool? IsServiceRelevant { get; set; }

		[Required]
		public int? MessageSubgroupId { get; set; }
		public int[] LinkedLiuids { get; set; }
		public int[] LinkedComponents { get; set; }

		public string ActivationTextForSession { get; set; }
		public string DeactivationTextForSession { get; set; }
		public FirstMessageTextDto FirstMessageText { get; set; }
	}
}
