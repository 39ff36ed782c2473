/*
 * Turns Windows smart card status codes into readable text and exposes a few of those codes as
 * constants. Message masks a code to its low 16 bits, switches on that value to pick a symbolic
 * name and a description, and returns them joined as "name - description". Codes with no matching
 * case fall back to the full input in hex with "Unknown". Nothing here holds state, so the
 * constants and Message work without setup; SCardExecutionErrorService calls Message when it
 * builds exception text for non-zero results.
 */
#pragma warning disable SA1600 // Elements should be documented - reason: internal code with self-explanation
namespace Welvalia.Cryptography.Authentication.Smartcards
{
	using System.Diagnostics.CodeAnalysis;

	/// <summary>
	/// Every member is const or static, so the class keeps no instance state and is used without
	/// creating an instance.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1606:ElementDocumentationMustHaveSummaryText", Justification = "Reviewed. Suppression is OK here.")]
	[SuppressMessage("StyleCop.CSharp.NamingRules", "SA1310:FieldNamesMustNotContainUnderscore", Justification = "Reviewed. Suppression is OK here.")]
	[SuppressMessage("Naming", "CA1707:Identifiers should not contain underscores", Justification = "Reviewed. Suppression is OK here.")]
	public class SCardErrors
	{
		/// <summary>
		/// Success is zero and is the only int among the constants; comparing a uint result with
		/// it, as SCardExecutionErrorService does, promotes both sides and matches only when the
		/// result is exactly zero.
		/// </summary>
		public const int SCARD_S_SUCCESS = 0x00000000;

		/// <summary>
		/// These uint constants hold only the low 16 bits of their status codes, the same form
		/// Message switches on. A full status code must be masked with 0xFFFF before it can equal
		/// one of them: for example 0x8010001D &amp; 0xFFFF gives 0x1D, which matches this value.
		/// </summary>
		public const uint SCARD_E_NO_SERVICE = (uint)0x0000001D;

		/// <summary>
		/// Masked form 0x2E; Message reports this value as SCARD_E_NO_READERS_AVAILABLE.
		/// </summary>
		public const uint SCARD_E_NO_READERS_AVAILABLE = (uint)0x0000002E;

		/// <summary>
		/// Masked form 0x2C; Message reports this value as SCARD_E_NO_SUCH_CERTIFICATE.
		/// </summary>
		public const uint SCARD_E_NO_SUCH_CERTIFICATE = (uint)0x0000002C;

		/// <summary>
		/// Masked form 0x1E; Message reports this value as SCARD_E_SERVICE_STOPPED.
		/// </summary>
		public const uint SCARD_E_SERVICE_STOPPED = (uint)0x0000001E;

		/// <summary>
		/// Same masked form as the constants above; 0x17 is also the key of the
		/// SCARD_E_READER_UNAVAILABLE case in Message.
		/// </summary>
		public const uint SCARD_E_READER_UNAVAILABLE = (uint)0x00000017;

		/// <summary>
		/// Returns a string for every input and throws nothing itself, so it can be called while
		/// composing other error messages. The name and description depend only on the low 16 bits
		/// of the code, while the fallback text shows the full value.
		/// </summary>
		public static string Message(uint errorCode)
		{
			// Every case, including default, assigns both locals before breaking, which satisfies
			// definite assignment; a new case that leaves either one unset will not compile.
			string error; string message;
			// Masking keeps only the low 16 bits, so the case labels are small numbers while the
			// comments above them give the full codes; 0x8010002A masks to 0x2A and yields
			// SCARD_E_INVALID_CHV. Any input whose low 16 bits match a case gets that name,
			// whatever its upper bits hold. The cases cover two runs, 0x00 to 0x31 and 0x65 to
			// 0x6F.
			switch (errorCode & 0xFFFF)
			{
				// Success gets an empty description, so the result ends in a bare separator:
				// Message(0) returns "SCARD_S_SUCCESS - ".
				case 0x00000000: error = "SCARD_S_SUCCESS"; message = string.Empty; break;

				//	0X80100001
				case 0x00000001: error = "SCARD_F_INTERNAL_ERROR"; message = "An internal consistency check failed."; break;

				//	0X80100002
				case 0x00000002: error = "SCARD_E_CANCELLED"; message = "The action was canceled by an SCardCancel request."; break;

				//	0X80100003
				case 0x00000003: error = "SCARD_E_INVALID_HANDLE"; message = "The supplied handle was not valid."; break;

				//	0X80100004
				case 0x00000004: error = "SCARD_E_INVALID_PARAMETER"; message = "One or more of the supplied parameters could not be properly interpreted."; break;

				//	0X80100005
				case 0x00000005: error = "SCARD_E_INVALID_TARGET"; message = "Registry startup information is missing or not valid."; break;

				//	0X80100006
				case 0x00000006: error = "SCARD_E_NO_MEMORY"; message = "Not enough memory available to complete this command."; break;

				//	0X80100007
				case 0x00000007: error = "SCARD_F_WAITED_TOO_LONG"; message = "An internal consistency timer has expired."; break;

				//	0X80100008
				case 0x00000008: error = "SCARD_E_INSUFFICIENT_BUFFER"; message = "The data buffer for returned data is too small for the returned data."; break;

				//	0X80100009
				case 0x00000009: error = "SCARD_E_UNKNOWN_READER"; message = "The specified reader name is not recognized."; break;

				//	0X8010000A
				case 0x0000000A: error = "SCARD_E_TIMEOUT"; message = "The user-specified time-out value has expired."; break;

				//	0X8010000B
				case 0x0000000B: error = "SCARD_E_SHARING_VIOLATION"; message = "The smart card cannot be accessed because of other outstanding connections."; break;

				//	0X8010000C
				case 0x0000000C: error = "SCARD_E_NO_SMARTCARD"; message = "The operation requires a smart card, but no smart card is currently in the device."; break;

				//	0X8010000D
				case 0x0000000D: error = "SCARD_E_UNKNOWN_CARD"; message = "The specified smart card name is not recognized."; break;

				//	0X8010000E
				case 0x0000000E: error = "SCARD_E_CANT_DISPOSE"; message = "The system could not dispose of the media in the requested manner."; break;

				//	0X8010000F
				case 0x0000000F: error = "SCARD_E_PROTO_MISMATCH"; message = "The requested protocols are incompatible with the protocol currently in use with the card."; break;

				//	0X80100010
				case 0x00000010: error = "SCARD_E_NOT_READY"; message = "The reader or card is not ready to accept commands."; break;

				//	0X80100011
				case 0x00000011: error = "SCARD_E_INVALID_VALUE"; message = "One or more of the supplied parameter values could not be properly interpreted."; break;

				//	0x80100012
				case 0x00000012: error = "SCARD_E_SYSTEM_CANCELLED"; message = "The action was canceled by the system, presumably to log off or shut down."; break;

				//	0X80100013
				case 0x00000013: error = "SCARD_F_COMM_ERROR"; message = "An internal communications error has been detected."; break;

				//	0X80100014
				case 0x00000014: error = "SCARD_F_UNKNOWN_ERROR"; message = "An internal error has been detected, but the source is unknown."; break;

				//	0X80100015
				case 0x00000015: error = "SCARD_E_INVALID_ATR"; message = "An ATR string obtained from the registry is not a valid ATR string."; break;

				//	0X80100016
				case 0x00000016: error = "SCARD_E_NOT_TRANSACTED"; message = "An attempt was made to end a nonexistent transaction."; break;

				// 0x80100017
				case 0x00000017: error = "SCARD_E_READER_UNAVAILABLE"; message = "The specified reader is not currently available for use."; break;

				//	0X80100018
				case 0x00000018: error = "SCARD_P_SHUTDOWN"; message = "The operation has been aborted to allow the server application to exit."; break;

				//	0X80100019
				case 0x00000019: error = "SCARD_E_PCI_TOO_SMALL"; message = "The PCI receive buffer was too small."; break;

				//	0X8010001A
				case 0x0000001A: error = "SCARD_E_READER_UNSUPPORTED"; message = "The reader driver does not meet minimal requirements for support."; break;

				//	0X8010001B
				case 0x0000001B: error = "SCARD_E_DUPLICATE_READER"; message = "The reader driver did not produce a unique reader name."; break;

				//	0X8010001C
				case 0x0000001C: error = "SCARD_E_CARD_UNSUPPORTED"; message = "The smart card does not meet minimal requirements for support."; break;

				// 0x8010001D
				case 0x0000001D: error = "SCARD_E_NO_SERVICE"; message = "The smart card resource manager is not running."; break;

				// 0x8010001E
				case 0x0000001E: error = "SCARD_E_SERVICE_STOPPED"; message = "The smart card resource manager has shut down."; break;

				//	0X8010001F
				case 0x0000001F: error = "SCARD_E_UNSUPPORTED_FEATURE | SCARD_E_UNEXPECTED"; message = "This smart card does not support the requested feature or an unexpected card error has occurred.."; break;

				//	0X80100020
				case 0x00000020: error = "SCARD_E_ICC_INSTALLATION"; message = "No primary provider can be found for the smart card."; break;

				//	0X80100021
				case 0x00000021: error = "SCARD_E_ICC_CREATEORDER"; message = "The requested order of object creation is not supported."; break;

				//	0X80100022
				case 0x00000022: error = "SCARD_E_UNSUPPORTED_FEATURE"; message = "This smart card does not support the requested feature."; break;

				//	0X80100023
				case 0x00000023: error = "SCARD_E_DIR_NOT_FOUND"; message = "The specified directory does not exist in the smart card."; break;

				//	0X80100024
				case 0x00000024: error = "SCARD_E_FILE_NOT_FOUND"; message = "The specified file does not exist in the smart card."; break;

				//	0X80100025
				case 0x00000025: error = "SCARD_E_NO_DIR"; message = "The supplied path does not represent a smart card directory."; break;

				//	0X80100026
				case 0x00000026: error = "SCARD_E_NO_FILE"; message = "The supplied path does not represent a smart card file."; break;

				//	0X80100027
				case 0x00000027: error = "SCARD_E_NO_ACCESS"; message = "Access is denied to the file."; break;

				//	0X80100028
				case 0x00000028: error = "SCARD_E_WRITE_TOO_MANY"; message = "An attempt was made to write more data than would fit in the target object."; break;

				//	0X80100029
				case 0x00000029: error = "SCARD_E_BAD_SEEK"; message = "An error occurred in setting the smart card file object pointer."; break;

				//	0X8010002A
				case 0x0000002A: error = "SCARD_E_INVALID_CHV"; message = "The supplied PIN is incorrect."; break;

				//	0X8010002B
				case 0x0000002B: error = "SCARD_E_UNKNOWN_RES_MNG"; message = "An unrecognized error code was returned."; break;

				//	0X8010002C
				case 0x0000002C: error = "SCARD_E_NO_SUCH_CERTIFICATE"; message = "The requested certificate does not exist."; break;

				//	0X8010002D
				case 0x0000002D: error = "SCARD_E_CERTIFICATE_UNAVAILABLE"; message = "The requested certificate could not be obtained."; break;

				//	0X8010002E
				case 0x0000002E: error = "SCARD_E_NO_READERS_AVAILABLE"; message = "Cannot find a smart card reader."; break;

				//	0X8010002F
				case 0x0000002F: error = "SCARD_E_COMM_DATA_LOST"; message = "A communications error with the smart card has been detected."; break;

				//	0X80100030
				case 0x00000030: error = "SCARD_E_NO_KEY_CONTAINER"; message = "The requested key container does not exist on the smart card."; break;

				//	0X80100031
				case 0x00000031: error = "SCARD_E_SERVER_TOO_BUSY"; message = "The Smart card resource manager is too busy to complete this operation."; break;

				// 0x80100065
				case 0x00000065: error = "SCARD_W_UNSUPPORTED_CARD"; message = "The reader cannot communicate with the card, due to ATR string configuration conflicts."; break;

				// 0x80100066
				case 0x00000066: error = "SCARD_W_UNRESPONSIVE_CARD"; message = "The smart card is not responding to a reset."; break;

				// 0x80100067
				case 0x00000067: error = "SCARD_W_UNPOWERED_CARD"; message = "Power has been removed from the smart card, so that further communication is not possible."; break;

				// 0x80100068
				case 0x00000068: error = "SCARD_W_RESET_CARD"; message = "The smart card was reset."; break;

				// 0x80100069
				case 0x00000069: error = "SCARD_W_REMOVED_CARD"; message = "The smart card has been removed, so further communication is not possible."; break;

				// 0x8010006A
				case 0x0000006A: error = "SCARD_W_SECURITY_VIOLATION"; message = "Access was denied because of a security violation."; break;

				// 0x8010006B
				case 0x0000006B: error = "SCARD_W_WRONG_CHV"; message = "The card cannot be accessed because the wrong PIN was presented."; break;

				// 0x8010006C
				case 0x0000006C: error = "SCARD_W_CHV_BLOCKED"; message = "The card cannot be accessed because the maximum number of PIN entry attempts has been reached."; break;

				// 0x8010006D
				case 0x0000006D: error = "SCARD_W_EOF"; message = "The end of the smart card file has been reached."; break;

				// 0x8010006E
				case 0x0000006E: error = "SCARD_W_CANCELLED_BY_USER"; message = "The action was canceled by the user."; break;

				// 0x8010006F
				case 0x0000006F: error = "SCARD_W_CARD_NOT_AUTHENTICATED"; message = "No PIN was presented to the Smart card."; break;

				// Unmatched codes print the unmasked input in uppercase hex without leading zeros.
				// For example, 0x80100050 masks to 0x50, which has no case, so the result is
				// "0x80100050 - Unknown", and an unmatched small value such as 0x40 gives "0x40 -
				// Unknown".
				default: error = $"0x{errorCode:X}"; message = "Unknown"; break;
			}

			// Every path ends here, so name and description are always joined with " - ", even
			// when the description is empty.
			return $"{error} - {message}";
		}
	}
}
