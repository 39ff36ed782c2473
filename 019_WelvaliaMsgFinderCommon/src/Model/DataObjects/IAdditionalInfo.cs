/*
 * Two free-form string slots, implemented by SearchParametersDto.
 */
namespace Welvalia.MsgFinder.Common.Model.DataObjects {
	public interface IAdditionalInfo {
		string AdditionalInfo1 { get; set; }
		string AdditionalInfo2 { get; set; }
	}
}
