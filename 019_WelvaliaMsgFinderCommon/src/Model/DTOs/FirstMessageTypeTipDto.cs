/*
 * First link from a tip to a message type, with a byte priority (0 to 255) and arrays of nullable
 * taxonomy ids.
 */
using Welvalia.MsgFinder.Common.Constants;
using System.ComponentModel.DataAnnotations;

namespace Welvalia.MsgFinder.Common.Model.DTOs {
	public class FirstMessageTypeTipDto {
		public int MessageTypeId { get; set; }
		public byte Priority { get; set; }
		public int?[] LiuidIds { get; set; }
		public int?[] ComponentIds { get; set; }
	}
}
