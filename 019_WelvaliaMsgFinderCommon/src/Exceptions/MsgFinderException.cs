/*
 * Serializable base exception for the application; the parameterless constructor supplies a
 * generic invalid-state message, and the other constructors pass the message and inner exception
 * on to Exception.
 */
using System;


namespace Welvalia.MsgFinder.Common.Exceptions {
	[Serializable]
	public class MsgFinderException : Exception {
		public MsgFinderException() : base("An unexpected or invalid application state was encountered.")
			{}
		public MsgFinderException(string message) : base(message)
			{}
		public MsgFinderException(string message, Exception innerException) : base(message, innerException)
			{}
	}
}
