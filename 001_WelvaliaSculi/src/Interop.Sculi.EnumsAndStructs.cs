/*
 * Declares the enumerations, sequential-layout structs and COM-imported interfaces used to
 * exchange values with a COM component. Each enum's numbers and each struct's field order, types
 * and packing form the binary contract with the native side. Strings cross as BSTRs. Several
 * structs use the enums and interfaces as field types; for example, a trigger condition holds a
 * variable interface pointer, an event enum and a VARIANT level. The interfaces bind through
 * dispatch IDs and through their declaration order.
 */
namespace Welvalia.Sculi
{

    using System;
    using System.Security;
    using System.Runtime.InteropServices;


    /// <summary>
    /// Hex is 1 and decimal 2, so a zero-initialized value of this enum matches neither member.
    /// </summary>
    [Guid("2492CAAC-366D-41C4-947F-0EB288A0A905")]
    public enum TNumericalPresentationFormat
    {
        cfHex = 1,
        cfDec = 2,
    }

    /// <summary>
    /// Values run 0 to 6 in declaration order, and rstNotReady is 0, so a default-initialized field
    /// of this type reads as not ready.
    /// </summary>
    public enum TRecorderState
    {
        rstNotReady = 0,
        rstConfigured = 1,
        rstArmed = 2,
        rstTriggered = 3,
        rstCompleted = 4,
        rstConsolidating = 5,
        rstError = 6,
    }

    /// <summary>
    /// Sequential layout with Pack=4 keeps fields in declaration order with at most 4-byte
    /// alignment, and every string is marshalled as a BSTR pointer. Reordering or retyping a field
    /// shifts the native offset of every field after it.
    /// </summary>
    [Guid("3037BA85-0905-49DA-9146-062D853C2F66")]
    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct TSculiActionRec
    {
        [MarshalAs(UnmanagedType.BStr)]
        public string Name;
        [MarshalAs(UnmanagedType.BStr)]
        public string Caption;
        [MarshalAs(UnmanagedType.BStr)]
        public string Hint;
        [MarshalAs(UnmanagedType.BStr)]
        public string Icon;
        [MarshalAs(UnmanagedType.BStr)]
        public string HelpFile;
        [MarshalAs(UnmanagedType.BStr)]
        public string ActionHelpTopicID;
        /// <summary>
        /// Scope is an int-sized enum whose values are distinct bits, so this one field can carry
        /// several scopes at once.
        /// </summary>
        public TSculiActionScope Scope;
        /// <summary>
        /// Enabled and Visible are 16-bit integers, not bool, so each occupies two bytes in the
        /// native layout.
        /// </summary>
        public short Enabled;
        public short Visible;
        [MarshalAs(UnmanagedType.BStr)]
        public string Shortcut;
    }

    /// <summary>
    /// Values 1, 2, 4 and 8 are separate bits; asSinglePlugin combined with asMenu, for example,
    /// gives 9.
    /// </summary>
    [Guid("4AD87583-D62C-411B-B863-498E871985DF")]
    public enum TSculiActionScope
    {
        asSinglePlugin = 1,
        asPluginsContext = 2,
        asApplicationContext = 4,
        asMenu = 8,
    }

    /// <summary>
    /// The codes are sparse and are not bits (3, 12 and 13 overlap in their bits), so compare them
    /// for equality rather than testing them with a mask.
    /// </summary>
    [Guid("3E001715-03B9-4D74-91BF-57AF72C430EB")]
    public enum TSculiAsyncFileOperationStatus
    {
        efoRunning = 1,
        efoTerminated = 3,
        efoAborted = 4,
        efoAccessDenied = 12,
        efoDiskFull = 13,
        efoUnknownError = 1000,
    }

    /// <summary>
    /// Terminated (3) and aborted (4) have the same numbers as in TSculiAsyncFileOperationStatus,
    /// but here 0 is earPending, a value that enum lacks.
    /// </summary>
    [Guid("DA274D1D-552F-473E-8AC1-6FADF04A2CA5")]
    public enum TSculiAsyncOperationState
    {
        earPending = 0,
        earRunning = 1,
        earError = 2,
        earTerminated = 3,
        earAborted = 4,
    }

    [Guid("FA5A6D8E-58C5-4BB4-813D-C134323FA14D")]
    public enum TSculiCertificateExportFormat
    {
        ecefDERX509 = 1,
        ecefBase64X509 = 2,
        ecefPKCS7 = 4,
        ecefPKCS12 = 8,
    }

    /// <summary>
    /// No member has value 1, and cnxtUnknown is -1, so the default value 0 means cnxtRS232, not
    /// unknown.
    /// </summary>
    [Guid("76E775AA-5864-4025-8CB0-843A34B0B534")]
    public enum TSculiCnxType
    {
        cnxtUnknown = -1,
        cnxtRS232 = 0,
        cnxtEthernet = 2,
        cnxtModem = 3,
        cnxtLidat = 4,
        cnxtSerial = 5,
    }

    [Guid("ABDC908C-2C15-4E37-8B72-382634A88ADB")]
    public enum TSculiConnectionState
    {
        scsUnknown = 0,
        scsIdentityChanged = 1,
        scsOpened = 2,
        scsClosed = 3,
        scsRestored = 4,
        scsBroken = 5,
        scsNotResponding = 6,
        scsOffline = 7,
    }

    /// <summary>
    /// cltUnknown is -1 and 0 is cltLidec, so a default-initialized value names a concrete
    /// controller type.
    /// </summary>
    [Guid("79CCECAD-508B-401D-9DC2-81181F2C8FFA")]
    public enum TSculiControllerType
    {
        cltUnknown = -1,
        cltLidec = 0,
        cltUPCR = 1,
        cltDC4 = 2,
        cltDC5 = 3,
        cltMaster4MCC = 4,
        cltMaster4EMT = 5,
        cltUEC3 = 6,
        cltMaster5 = 7,
    }

    [Guid("D97EE2A5-46EA-438A-94E4-8168555F59F9")]
    public enum TSculiDataSubset
    {
        sdsAll = 0,
        sdsVisible = 1,
        sdsSelection = 2,
    }

    [Guid("23697C3A-BDBA-4E82-909C-FA56C04C4E29")]
    public enum TSculiDriveType
    {
        edtUnknown = 0,
        edtNotMounted = 1,
        edtRemovable = 2,
        edtFixed = 3,
        edtRemote = 4,
    }

    /// <summary>
    /// efsUnknown is declared last but has value -1; 0 is efsNotFormatted, which is what an
    /// uninitialized field holds.
    /// </summary>
    [Guid("BD085761-7B93-49B8-908E-13C560E27AC4")]
    public enum TSculiFileSystemType
    {
        efsNotFormatted = 0,
        efsRaw = 1,
        efsFAT = 2,
        efsFAT32 = 3,
        efsNTFS = 4,
        efsNFS2 = 5,
        efsNFS3 = 6,
        efsEXT2 = 7,
        efsEXT3 = 8,
        efsUnknown = -1,
    }

    [Guid("CBE9757C-D1F0-468E-90BD-CF42EE76426B")]
    public enum TSculiHardwareStreamAsyncOperationState
    {
        eaosNotStarted = 0,
        eaosTerminated = 1,
        eaosError = 2,
        eaosReadRunning = 3,
        eaosWriteRunning = 4,
    }

    [Guid("6A2763B6-0CE0-499B-834E-ADDBEC8BA07E")]
    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct TSculiLiuidDefinitionDescriptor
    {
        public uint Handle;
        [MarshalAs(UnmanagedType.BStr)]
        public string Name;
        [MarshalAs(UnmanagedType.BStr)]
        public string Definition;
        [MarshalAs(UnmanagedType.BStr)]
        public string Description;
    }

    /// <summary>
    /// Each level is a single bit, up to 2097152 (bit 21), with gaps between them. mdlUser together
    /// with mdlService gives 17, and mdlNone (0) has no bit set.
    /// </summary>
    [Guid("8535D8E2-2905-454F-AD9B-8BDAFB3F9C15")]
    public enum TSculiMaster4DongleLevel
    {
        mdlNone = 0,
        mdlUser = 1,
        mdlAuthorizedUser = 2,
        mdlKeySwitch = 4,
        mdlLitronic3 = 8,
        mdlService = 16,
        mdlCustomer = 32,
        mdlInspector = 64,
        mdlAuthorizedCustomer = 128,
        mdlServiceOffline = 256,
        mdlShipping = 512,
        mdlVariableLevelServicePelrenia = 1024,
        mdlVariableLevelServiceRallaRia = 2048,
        mdlCalibration = 4096,
        mdlSupervisor = 32768,
        mdlSystem = 2097152,
    }

    [Guid("EFF0BC29-76FA-457D-991E-716A8B024636")]
    public enum TSculiOfflineMessageFormat
    {
        omfUnkonwn = 0,
        omfXML = 1,
        omfEVT = 2,
        omfAML = 3,
        omfErrM3 = 4,
        omfLogM3 = 5,
        omfLogM4 = 6,
        omfErrM5 = 7,
    }

    [Guid("13F1A2E4-DFC4-425F-9FAF-05DBA403A54D")]
    public enum TSculiPluginCategory
    {
        pcNone = 0,
        pcContext = 1,
        pcVisual = 2,
        pcProtocol = 3,
        pcCommunication = 4,
        pcOther = 5,
    }

    /// <summary>
    /// Values 0 to 11 are contiguous, then epeVariableGroupChanged jumps to 50, so the members do
    /// not form a dense 0-based range.
    /// </summary>
    [Guid("530480C6-2614-4008-B559-54EF3F3C7C1B")]
    public enum TSculiPluginEvent
    {
        epeApplicationReady = 0,
        epeQueryApplicationClose = 1,
        epeQueryContextClose = 2,
        epeQueryVisualPluginClose = 3,
        epeActiveTokenChanged = 4,
        epeConnectionIdentityChanged = 5,
        epeConnectionOpened = 6,
        epeConnectionClosed = 7,
        epeConnectionRestored = 8,
        epeConnectionBroken = 9,
        epeConnectionNotResponding = 10,
        epeGlobalOptionsChanged = 11,
        epeVariableGroupChanged = 50,
    }

    [Guid("57FEF8EB-B45E-4309-BB65-14B8AE3C235A")]
    public enum TSculiSecurityMode
    {
        ermBasic = 0,
        ermNormal = 1,
        ermEmergency = 2,
    }

    [Guid("33796AAB-17A1-4C5C-AF8F-5DE7030B6FE4")]
    public enum TSculiSharedPluginVisualStyle
    {
        espvsNormal = 0,
        espvsNotification = 1,
        espvsWarning = 2,
        espvsError = 3,
    }

    [Guid("2F3AA475-905E-4237-B865-74C4A1FF0AE5")]
    public enum TSculiSignatureAlgorithm
    {
        esaMD5RSA = 1,
        esaSha1RSA = 2,
    }

    /// <summary>
    /// Token kinds are distinct bits from 1 to 16; edtDCDesk combined with edtVirtual, for example,
    /// gives 17.
    /// </summary>
    [Guid("CE49F501-26B2-40D8-ADE4-43EADDAE28AE")]
    public enum TSculiTokenEnum
    {
        edtDCDesk = 1,
        edtMarx = 2,
        edtLWE = 4,
        edtEToken = 8,
        edtVirtual = 16,
    }

    [Guid("F609EBFB-8A85-43AE-80F2-403533FD4024")]
    public enum TSculiTraceSeverity
    {
        etsVerbose = 0,
        etsDebug = 1,
        etsInfo = 2,
        etsWarning = 3,
        etsError = 4,
        etsFatal = 5,
        etsEvent = 6,
        etsMessage = 7,
        etsEntering = 8,
        etsLeaving = 9,
    }

    /// <summary>
    /// etsNone is 0, and etsFalse and etsTrue are 1 and 2, not 0 and 1. A 0/1 flag converted
    /// directly would therefore land on etsNone and etsFalse.
    /// </summary>
    [Guid("F9ECAC87-71DC-4512-B175-1EBE65CF6C7D")]
    public enum TSculiTriState
    {
        etsNone = 0,
        etsFalse = 1,
        etsTrue = 2,
    }

    /// <summary>
    /// The axes are bits, so evAxeX with evAxeY gives 3 and all three axes give 7.
    /// </summary>
    [Guid("230D3381-2B1E-4780-8BD6-D3156B8CA9BA")]
    public enum TSculiVariableAxe
    {
        evAxeNone = 0,
        evAxeX = 1,
        evAxeY = 2,
        evAxeZ = 4,
    }

    /// <summary>
    /// The categories are single bits from 1 to 64, so one value can mark a variable as, for
    /// example, input and retain at once (8 + 2 = 10).
    /// </summary>
    [Guid("0E0505BD-C164-45E8-A9C4-3B0CAA8BD950")]
    public enum TSculiVariableCategory
    {
        evcUnknown = 0,
        evcInitialized = 1,
        evcRetain = 2,
        evcPersistent = 4,
        evcInput = 8,
        evcOutput = 16,
        evcDynamic = 32,
        evcNamespace = 64,
    }

    /// <summary>
    /// Five int-sized enum fields come first, then nine BSTR strings in declaration order. In a
    /// default-initialized filter, Category is evcUnknown and Forced and Writeable are etsNone.
    /// Kind and State are 0, a value no named member of their enums has.
    /// </summary>
    [Guid("737447A5-5034-4F14-BEC3-41030DA61E6D")]
    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct TSculiVariableFilter
    {
        public TSculiVariableCategory Category;
        public TSculiVariableKind Kind;
        public TSculiVariableState State;
        public TSculiTriState Forced;
        public TSculiTriState Writeable;
        [MarshalAs(UnmanagedType.BStr)]
        public string Address;
        [MarshalAs(UnmanagedType.BStr)]
        public string Identifier;
        [MarshalAs(UnmanagedType.BStr)]
        public string PhysicalUnit;
        [MarshalAs(UnmanagedType.BStr)]
        public string Value;
        [MarshalAs(UnmanagedType.BStr)]
        public string DefaultValue;
        [MarshalAs(UnmanagedType.BStr)]
        public string Hyperlink;
        [MarshalAs(UnmanagedType.BStr)]
        public string Description;
        [MarshalAs(UnmanagedType.BStr)]
        public string RangeMin;
        [MarshalAs(UnmanagedType.BStr)]
        public string RangeMax;
    }

    [Guid("7DE0E97D-6BFE-4B93-A4CA-6D8BA15A1A32")]
    public enum TSculiVariableGroupType
    {
        vgtStandard = 1,
        vgtSystem = 2,
        vgtUser = 3,
        vgtModule = 4,
        vgtCombined = 5,
    }

    [Guid("31C8DB7D-BAE0-41A1-93A8-DD31507FAEA2")]
    public enum TSculiVariableKind
    {
        evkString = 1,
        evkSingle = 2,
        evk1D = 3,
        evk2D = 4,
        evk3D = 5,
    }

    [Guid("085D56B6-976C-442A-84F9-B3C7C0DCBB12")]
    public enum TSculiVariableState
    {
        vsInvalid = 1,
        vsValidating = 2,
        vsValid = 3,
        vsExisting = 4,
        vsVolatile = 5,
        vsWriteSucceeded = 6,
        vsWriteFailed = 7,
    }

    [Guid("22CC54D5-1BF5-40C1-A855-5AAA9DC95F31")]
    public enum TSculiVariableVisibility
    {
        evsPublic = 1,
        evsProtected = 2,
        evsPrivate = 3,
    }

    /// <summary>
    /// The flags are single bits, so a volume that preserves case and is read-only reports 2 +
    /// 524288 = 524290.
    /// </summary>
    [Guid("AF7E40E8-E98A-4F5E-86F3-F18E8A59B132")]
    public enum TSculiVolumeFlags
    {
        evfPreserveCase = 2,
        evfFileCompression = 16,
        evfCompressedVolume = 32768,
        evfSupportEncryption = 131072,
        evfReadOnly = 524288,
    }

    [Guid("661EE6F7-215B-47E5-91D3-977A9EC17CBE")]
    public enum TThumbPrintAlgorithm
    {
        etpaSHA1 = 1,
        etpaMD5 = 2,
    }

    public enum TTriggerChainOperator
    {
        coNot = 1,
        coAnd = 2,
        coOr = 3,
    }

    /// <summary>
    /// Pack=8 lets the VARIANT in Level keep 8-byte alignment. The fields are an interface pointer,
    /// an int-sized enum and that VARIANT, in this order.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct TTriggerCondition
    {
        /// <summary>
        /// Marshalled as a COM interface pointer to the variable the condition refers to.
        /// </summary>
        [MarshalAs(UnmanagedType.Interface)]
        public ISculiVariableSingle Variable;
        public TTriggerEvent Event;
        /// <summary>
        /// UnmanagedType.Struct on an object marshals it as a VARIANT, so Level can hold a number,
        /// a string or another VARIANT-compatible value.
        /// </summary>
        [MarshalAs(UnmanagedType.Struct)]
        public object Level;
    }

    /// <summary>
    /// teBothEdges (3) equals teFalling combined with teRising (1 and 2). The later events are
    /// single bits from 4 to 32, so teRising combined with teHigher, for example, gives 18.
    /// </summary>
    public enum TTriggerEvent
    {
        teFalling = 1,
        teRising = 2,
        teBothEdges = 3,
        teEqual = 4,
        teLower = 8,
        teHigher = 16,
        teChange = 32,
    }

    [Guid("E2589401-89FC-4A19-A77B-677D964202DF")]
    public enum TVariableValueType
    {
        vvtReal = 1,
        vvtInteger = 2,
        vvtBoolean = 3,
        vvtDateTime = 4,
        vvtString = 5,
        vvtEnumerated = 6,
    }

    /// <summary>
    /// Follows the Win32 RECT layout: width is right minus left and height is bottom minus top, so
    /// left 10 and right 30 give a width of 20.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct tagRECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    /// <summary>
    /// Mirrors the OLE SAFEARRAY header. cDims counts dimensions, cbElements is the byte size of
    /// one element, cLocks is the lock count and pvData points at the element storage.
    /// ComConversionLoss marks that type-library conversion could not represent the type fully.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=4), ComConversionLoss]
    public struct tagSAFEARRAY
    {
        public ushort cDims;
        public ushort fFeatures;
        public uint cbElements;
        public uint cLocks;
        public IntPtr pvData;
        [ComConversionLoss]
        public IntPtr rgsabound;
    }

    /// <summary>
    /// A bound with cElements 5 and lLbound 1 describes a dimension whose valid indices run from 1
    /// to 5.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct tagSAFEARRAYBOUND
    {
        public uint cElements;
        public int lLbound;
    }

    /// <summary>
    /// ComImport binds this interface to the COM type with this GUID. Members map to native slots
    /// in declaration order, so reordering them changes which native method each call reaches.
    /// </summary>
    [ComImport, Guid("40B70A72-4F2F-429B-8F62-677ACED67265"), TypeLibType((short)0x1040)]
    public interface ISculiVariableSingle
    {
        TVariableValueType ValueType { [DispId(150)] get; }
        object DefaultValue { [DispId(151)] [return: MarshalAs(UnmanagedType.Struct)] get; }
        object RangeMin { [DispId(152)] [return: MarshalAs(UnmanagedType.Struct)] get; }
        object RangeMax { [DispId(153)] [return: MarshalAs(UnmanagedType.Struct)] get; }
        string PhysicalUnit { [DispId(154)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        string DefaultFormat { [DispId(155)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        TVariableValueType DataType { [DispId(156)] get; }
        /// <summary>
        /// The getter and setter share DispId 201, as the two halves of one COM property do, and
        /// the value crosses as a VARIANT in both directions.
        /// </summary>
        object Value
        {
            [DispId(201)] [return: MarshalAs(UnmanagedType.Struct)] get;
            [DispId(201)] [param: In, MarshalAs(UnmanagedType.Struct)] set;
        }
    }

    /// <summary>
    /// Declares only a string Value, on the same DispId 201 as ISculiVariableSingle.Value but
    /// marshalled as a BSTR instead of a VARIANT.
    /// </summary>
    [ComImport, Guid("EC9015B9-E532-4F39-B559-60D50FBD70F5"), TypeLibType((short)0x1040)]
    public interface ISculiVariableString
    {
        string Value
        {
            [DispId(201)] [return: MarshalAs(UnmanagedType.BStr)] get;
            [DispId(201)] [param: In, MarshalAs(UnmanagedType.BStr)] set;
        }
    }

    /// <summary>
    /// The DispIds are not in declaration order (101, 102, 104, 103). Late-bound calls go by DispId
    /// and early-bound calls by slot order, so both must be preserved when editing.
    /// </summary>
    [ComImport, Guid("622221FB-8637-46B5-B710-FBE5AEFEC292"), TypeLibType((short)0x1040)]
    public interface ISculiVariablesCustomFileSupport
    {
        [DispId(101)] [return: MarshalAs(UnmanagedType.BStr)]
        string CustomFileFilter();
        [DispId(102)]
        void LoadCustomFile([In, MarshalAs(UnmanagedType.BStr)] string FileName);
        [DispId(104)]
        void SaveCustomFile([In, MarshalAs(UnmanagedType.BStr)] string FileName);
        /// <summary>
        /// The converted XML comes back through an out BSTR parameter, not a return value.
        /// </summary>
        [DispId(103)]
        void ConvertCustomFileToXML([In, MarshalAs(UnmanagedType.BStr)] string FileName, [MarshalAs(UnmanagedType.BStr)] out string XMLVariables);
    }

    /// <summary>
    /// Context, Plugin and PageIndex are read-only, while Caption and Icon each pair a getter and a
    /// setter on DispIds 104 and 105.
    /// </summary>
    [ComImport, Guid("58EAE30C-C6E6-4A13-9ADF-02AEEC4C61C2"), TypeLibType((short)0x1040)]
    public interface ISculiVisualPluginPage
    {
        ISculiPluginsContext Context { [DispId(101)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        ISculiPlugin Plugin { [DispId(102)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        int PageIndex { [DispId(103)] get; }
        string Caption
        {
            [DispId(104)] [return: MarshalAs(UnmanagedType.BStr)] get;
            [DispId(104)] [param: In, MarshalAs(UnmanagedType.BStr)] set;
        }
        string Icon
        {
            [DispId(105)] [return: MarshalAs(UnmanagedType.BStr)] get;
            [DispId(105)] [param: In, MarshalAs(UnmanagedType.BStr)] set;
        }
    }
}
