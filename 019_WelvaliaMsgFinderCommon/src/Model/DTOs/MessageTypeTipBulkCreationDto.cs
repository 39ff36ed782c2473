/*
 * Wraps an array of message-type-tip creation requests for a single bulk call.
 */
namespace Welvalia.MsgFinder.Common.Model.DTOs {
	public class MessageTypeTipBulkCreationDto {
		public MessageTypeTipCreationDto[] MessageTypeTips { get; set; }
	}
}
