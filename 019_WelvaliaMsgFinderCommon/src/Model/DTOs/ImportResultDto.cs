/*
 * Import outcome: an error flag plus a log string.
 */
namespace Welvalia.MsgFinder.Common.Model.DTOs {
	public class ImportResultDto {
		public bool WithErrors { get; set; }
		public string Log { get; set; }
	}
}
