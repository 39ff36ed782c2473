// Stand-in for the MCom core library (error types of Welvalia.MCom): the library of the maker that
// 014/015 wrap is not available. Only the members 014 and 015 call.
using System;

namespace Welvalia.MCom
{
    /// <summary>One error definition: group, subgroup, code and default text.</summary>
    public class MComError
    {
        public MComError(string group, string subgroup, uint code, string defaultText, string cause, string remedy)
        {
            Group = group;
            Subgroup = subgroup;
            Code = code;
            DefaultText = defaultText;
        }

        public string Group { get; }
        public string Subgroup { get; }
        public uint Code { get; }
        public string DefaultText { get; }

        public override string ToString()
        {
            return string.Format("{0}/{1} 0x{2:X8}: {3}", Group, Subgroup, Code, DefaultText);
        }
    }

    /// <summary>An error that occurred at run time, with its definition.</summary>
    public class MComRuntimeError : Exception
    {
        public MComRuntimeError(MComError error) : this(error, (Exception)null) { }

        public MComRuntimeError(MComError error, Exception inner) : base(error != null ? error.DefaultText : "", inner)
        {
            Error = error;
        }

        public MComRuntimeError(MComError error, string detail) : base((error != null ? error.DefaultText : "") + ": " + detail)
        {
            Error = error;
        }

        public MComError Error { get; }
    }

    /// <summary>Exception carrying an MComRuntimeError.</summary>
    public class MComException : Exception
    {
        public MComException(MComRuntimeError runtimeError) : base(runtimeError.Message)
        {
            RuntimeError = runtimeError;
        }

        public MComRuntimeError RuntimeError { get; }

        /// <summary>HTTP status code of a web service answer; 0 for controller errors.</summary>
        public int WebStatusCode { get; set; }

        public string Group
        {
            get { return RuntimeError.Error != null ? RuntimeError.Error.Group : ""; }
        }

        public string Subgroup
        {
            get { return RuntimeError.Error != null ? RuntimeError.Error.Subgroup : ""; }
        }

        public uint Code
        {
            get { return RuntimeError.Error != null ? RuntimeError.Error.Code : 0; }
        }

        public override string ToString()
        {
            return "MComException " + (RuntimeError.Error != null ? RuntimeError.Error.ToString() : "") + " " + base.ToString();
        }
    }
}

namespace Welvalia.MCom.CommunicationLayer
{
    /// <summary>The communication layer's name for Welvalia.MCom.MComRuntimeError.</summary>
    public class MComRuntimeError : Welvalia.MCom.MComRuntimeError
    {
        public MComRuntimeError(Welvalia.MCom.MComError error) : base(error) { }
        public MComRuntimeError(Welvalia.MCom.MComError error, System.Exception inner) : base(error, inner) { }
    }
}

namespace Welvalia.MCom.CommunicationLayer.Util
{
    /// <summary>The communication layer's name for Welvalia.MCom.MComError.</summary>
    public class MComError : Welvalia.MCom.MComError
    {
        public MComError(string group, string subgroup, uint code, string defaultText, string cause, string remedy)
            : base(group, subgroup, code, defaultText, cause, remedy) { }
    }

    /// <summary>Errors of the communication layer.</summary>
    public static class CommunicationError
    {
        private static MComError E(uint code, string text) { return new MComError("communication", "service", code, text, "", ""); }

        public static readonly MComError InvalidFileHandling = E(0x21000101, "Invalid file handling");
        public static readonly MComError FileNotFound = E(0x21000102, "File not found");
        public static readonly MComError ErrorProcessingCommand = E(0x21000103, "Error processing command");
        public static readonly MComError MissingControllerAgentCallback = E(0x21000104, "Missing controller agent callback");
        public static readonly MComError GettingMessagesForUec3Error = E(0x21000105, "Error getting messages for UEC3");
        public static readonly MComError GettingIecVariablesError = E(0x21000106, "Error getting IEC variables");
        public static readonly MComError FolderAlreadyExists = E(0x21000107, "Folder already exists");
        public static readonly MComError ErrorReadingMessages = E(0x21000108, "Error reading messages");
        public static readonly MComError ErrorInvokingControllerEventToSculi = E(0x21000109, "Error invoking controller event");
        public static readonly MComError MonitoringListExceedsSizeLimit = E(0x2100010A, "Monitoring list exceeds size limit");
        public static readonly MComError MonitorSetAccessLevelSpsLogoutError = E(0x2100010B, "Logout from SPS protocol failed");
    }
}

namespace Welvalia.MCom.ConnectionLayer.Util
{
    /// <summary>Errors of the connection layer.</summary>
    public static class ConnectionError
    {
        private static MComError E(uint code, string text) { return new MComError("communication", "connection", code, text, "", ""); }

        public static readonly MComError SerialPortOpenError = E(0x2100001E, "Serial port cannot be opened");
        public static readonly MComError SocketErrorInternalError = E(0x21000020, "Socket internal error");
        public static readonly MComError SocketErrorTimeout = E(0x21000021, "Socket timeout");
        public static readonly MComError SocketErrorNotConnected = E(0x21000022, "Socket not connected");
        public static readonly MComError UnknownTeleserviceBridgeError = E(0x21000023, "Unknown teleservice bridge error");
        public static readonly MComError VariableWriteAccessError = E(0x21000024, "Variable write access error");
    }
}

namespace Welvalia.MCom.ConnectionLayer.Internal.SpsProtocol
{
    using System.Collections.Generic;

    public enum CommandResponseResult
    {
        Ok,
        Error,
        EscapeMissing
    }

    /// <summary>The answer of the controller to one SPS command.</summary>
    public class CommandResponse
    {
        private readonly List<string> _parameters;

        public CommandResponse(CommandResponseResult result, IEnumerable<string> parameters)
        {
            Result = result;
            _parameters = new List<string>(parameters);
        }

        public CommandResponseResult Result { get; }

        public List<string> GetParametersAsString()
        {
            return new List<string>(_parameters);
        }
    }

    /// <summary>An error answered by the controller.</summary>
    public class SpsError : Welvalia.MCom.MComRuntimeError
    {
        public SpsError(Welvalia.MCom.MComError error, CommandResponse response) : base(error)
        {
            Response = response;
        }

        public CommandResponse Response { get; }
    }
}
