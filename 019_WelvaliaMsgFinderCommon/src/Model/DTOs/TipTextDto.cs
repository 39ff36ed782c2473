/*
 * Tip text in one language; only Text carries [Required] because the int ids always hold a value,
 * and RowVersion travels with edits.
 */
using System.ComponentModel.DataAnnotations;

namespace Welvalia.MsgFinder.Common.Model.DTOs {
	public class TipTextDto : BaseModelDto {
		public int TipId { get; set; }
		public int LanguageId { get; set; }
		[Required]
		public string Text { get; set; }
		public bool? IsQuestionable { get; set; }
		public bool? MarkOthersAsQuestionable { get; set; }
		public int RowVersion { get; set; }
	}
}
