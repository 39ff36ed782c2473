/*
 * Search request: a conditions string, optional Offset and Limit paging values, and the two
 * IAdditionalInfo strings.
 */
using Welvalia.MsgFinder.Common.Model.DataObjects;

namespace Welvalia.MsgFinder.Common.Model.DTOs {
	public class SearchParametersDto : IAdditionalInfo {
		public string Conditions { get; set; }

		public int? Offset { get; set; }
		public int? Limit { get; set; }

		public string AdditionalInfo1 { get; set; }
		public string AdditionalInfo2 { get; set; }
	}
}
