/*
 * Carries a UI language as a plain string rather than as the enum.
 */
using Welvalia.MsgFinder.Common.Constants;

namespace Welvalia.MsgFinder.Common.Model.DTOs {
	public class UiLanguageDto {
		public string Language { get; set; }
	}
}
