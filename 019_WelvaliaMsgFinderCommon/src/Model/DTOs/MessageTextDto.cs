/*
 * Editable message text in one language; the nullable ids marked Required must be supplied, and
 * the int RowVersion travels with each edit.
 */
using System.ComponentModel.DataAnnotations;
namespace Welvalia.MsgFinder.Common.Model.DTOs {
	public class MessageTextDto : BaseModelDto {
		[Required]
		public string ActivationText { get; set; }
		public string DeactivationText { get; set; }

		[Required]
		public int? LanguageId { get; set; }
		[Required]
		public int? MessageTypeId { get; set; }
		public bool? IsQuestionable { get; set; }
		public bool? MarkOthersAsQuestionable { get; set; }
		public int RowVersion { get; set; }
	}
}
