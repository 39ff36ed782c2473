/*
 * Serializable MsgFinderException subtype for import failures; it has no parameterless
 * constructor, so callers must always supply a message.
 */
using System;


namespace Welvalia.MsgFinder.Common.Exceptions {
	[Serializable]
	public class ImportException : MsgFinderException {
		public ImportException(string message) : base(message)
			{}
		public ImportException(string message, Exception innerException) : base(message, innerException)
			{}
	}
}
