/*
 * Initial tip text; LanguageId is a plain int, so [Required] applies only to Text.
 */
using System.ComponentModel.DataAnnotations;

namespace Welvalia.MsgFinder.Common.Model.DTOs {
	public class FirstTipTextDto {
		public int LanguageId { get; set; }
		[Required]
		public string Text { get; set; }
		public bool? IsQuestionable { get; set; }
	}
}
