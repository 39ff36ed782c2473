/*
 * Common base for stored DTOs, carrying an optional id plus who last modified the record and when.
 */
using System;

namespace Welvalia.MsgFinder.Common.Model.DTOs {
	public class BaseModelDto {
		private DateTime _modifiedAt;
		public int? Id { get; set; }
		/// <summary>
		/// The setter converts every value with ToUniversalTime, which treats Unspecified kind as
		/// local time; assigning null stores default(DateTime) converted the same way, so the
		/// getter never returns null.
		/// </summary>
		public DateTime? ModifiedAt { get { return _modifiedAt; } set { _modifiedAt = value.GetValueOrDefault().ToUniversalTime(); } }
		public string ModifiedBy { get; set; }
	}
}
