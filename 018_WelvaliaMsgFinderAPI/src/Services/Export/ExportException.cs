/*
 * Exception for export failures that wraps the underlying cause in the MsgFinderException
 * hierarchy.
 */
using System;
using Welvalia.MsgFinder.Common.Exceptions;

namespace Welvalia.MsgFinder.API.Services.Export
{
    [Serializable]
    public class ExportException : MsgFinderException
    {
        public ExportException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
