/*
 * Tip type with a string code, a name and an optional integer level.
 */
namespace Welvalia.MsgFinder.Common.Model.DTOs {
	public class TipTypeDto : BaseModelDto {
		public string Code { get; set; }

		public int? Level { get; set; }
		public string Name { get; set; }
	}
}
