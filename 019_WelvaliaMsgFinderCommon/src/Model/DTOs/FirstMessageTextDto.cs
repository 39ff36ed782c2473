/*
 * Initial text of a message type; activation text and language are required, while deactivation
 * text and the questionable flag are optional.
 */
using System.ComponentModel.DataAnnotations;

namespace Welvalia.MsgFinder.Common.Model.DTOs {
	public class FirstMessageTextDto {
		[Required]
		public string ActivationText { get; set; }
		public string DeactivationText { get; set; }

		[Required]
		public int? LanguageId { get; set; }
		public bool? IsQuestionable { get; set; }
	}
}
