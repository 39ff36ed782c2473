/*
 * Declares the callback signatures used by the wrapper interfaces, plus the Pme1FormatType
 * enumeration. Each delegate is marked UnmanagedFunctionPointer with StdCall so it can be
 * marshalled to or from a native function pointer. Variable arrays cross the boundary as COM
 * SAFEARRAYs and strings as BSTRs.
 */
using System.Runtime.InteropServices;
using Welvalia.Sculi;
using Welvalia.MCom.MComSculi.Variable;
using Welvalia.MCom.MComSculi.Connection;

namespace Welvalia.MCom.MComSculi.Impl.Variable
{
    #region Controller
    /// <summary>
    /// Receives a whole batch of variables in one call as a SAFEARRAY of ISculiVariable.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void GetVariableFileEvent([MarshalAs(UnmanagedType.SafeArray)] ISculiVariable[] variables);
    
    #endregion Controller


    #region Enums

    /// <summary>
    /// Values are explicit and consecutive from 0 to 13; ftNone (0) is also what an uninitialized
    /// field of this type holds.
    /// </summary>
    public enum Pme1FormatType
    {
        ftNone = 0,
        ftINT1 = 1,
        ftINT4 = 2,
        ftINT5 = 3,
        ftINT11 = 4,
        ftINT64 = 5,
        ftUINT64 = 6,
        ftFLOAT = 7,
        ftDOUBLE = 8,
        ftSTRING = 9,
        ftDateTime = 10,
        ftDateOnly = 11,
        ftTimeOnly = 12,
        ftUnixDateTime = 13
    }

    #endregion Enums

    #region MComVariable

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void MComVariableValueChangedEvent(ISculiMComVariable variable);


    #endregion MComVariable

    #region VariableProvider

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void RegisterVariablesForUpdateEvent([MarshalAs(UnmanagedType.SafeArray)] ISculiVariable[] variables);

    /// <summary>
    /// Delivers a BSTR content string together with an int progress value and an error object in a
    /// single callback.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void RetrieveFileContentEvent(
        [MarshalAs(UnmanagedType.BStr)] string content,
        int progress,
        IMComSculiRunTimeError error);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void PostRetrieveVariableInformation();

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void RetrieveVariableInformationEvent(int i);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void RetrieveVariableInformationException(IMComSculiRunTimeError error);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void RetrieveGlobalVariableIdentifiersEvent([MarshalAs(UnmanagedType.SafeArray)] ISculiVariable[] variables);

    /// <summary>
    /// Identifies the affected variable by its identifier string, not by an ISculiVariable
    /// reference.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void VariableWriteExceptionEvent([MarshalAs(UnmanagedType.BStr)]string variableIdentifier,
                                                     IMComSculiRunTimeError error);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void RetrieveIecCheckEvent([MarshalAs(UnmanagedType.BStr)] string variables, IMComSculiRunTimeError error);

    /// <summary>
    /// Reports download progress as two ints, so sizes above int.MaxValue bytes cannot be
    /// expressed.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void RetrieveIecCheckDownloadEvent(int currentDownloadSize, int totalDownloadSize);

    #endregion VariableProvider
}
