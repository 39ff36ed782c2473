using System;

namespace Welvalia.MsgFinder.Common.Exceptions {
	/// <summary>
	/// Use this exception when an external dependency (e.g. an Oracle database) cannot be called.
	/// </summary>
	public class ExternalException : MsgFinderException {
		/// <summary>
		/// Leaves the message to MsgFinderException's parameterless constructor.
		/// </summary>
		public ExternalException()
			{}
		public ExternalException(string message) : base(message)
			{}
		public ExternalException(string message, Exception innerException) : base(message, innerException)
			{}
	}
}
