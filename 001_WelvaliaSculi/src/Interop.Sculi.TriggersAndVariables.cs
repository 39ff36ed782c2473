/*
 * Declares the managed views of a set of COM interfaces so that .NET code can call objects
 * implemented outside the runtime: triggers, stacked messages, a status bar, tokens with
 * certificates, a tracer, transactions and variables. No member has a body. Each accessor and
 * method is marked InternalCall, and the runtime routes the call through a runtime callable
 * wrapper to the native object, converting strings to and from BSTR, object values to and from
 * VARIANT, and interface references to COM pointers. Every interface is dual, so a call can bind
 * either through the vtable, in declaration order, or through IDispatch by its DispId. Interfaces
 * hand each other out: a stacked message yields its group and priority, and status bar and tracer
 * calls take the calling plugin as an argument.
 */
namespace Welvalia.Sculi
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    /// <summary>
    /// With ComImport, the runtime passes this Guid to QueryInterface when a COM object is cast to
    /// the interface, so it must equal the interface ID the native side implements. If the object
    /// does not support it, the cast fails with InvalidCastException.
    /// </summary>
    [Guid("94BB7878-D1EF-467E-9D0A-2B1E48DE2E38")]
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface ISculiSingleTrigger
    {
        /// <summary>
        /// A property with both accessors takes two vtable slots, getter then setter, and both
        /// share DispId 101 as a COM propget/propput pair. The member order here fixes the slot
        /// layout the native object is called through.
        /// </summary>
        [DispId(101)]
        TTriggerCondition Condition { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(101)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall)] [DispId(101)] set; }
    }
    
    /// <summary>
    /// The four flags come first by DispId (101 to 104) and the identifying data after (111 to
    /// 114). Two flags are read-only, while the two acknowledge flags can also be written.
    /// </summary>
    [Guid("D193135E-9E56-400D-99DC-1FC1C8619891")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface ISculiStackedMessage
    {
        [DispId(101)]
        bool Deactive { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(101)] get; }

        [DispId(102)]
        bool FirstSinceStartup { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(102)] get; }

        /// <summary>
        /// In on the setter's value limits marshaling to the caller-to-object direction. A bool
        /// crossing this COM boundary is marshaled as VARIANT_BOOL by default.
        /// </summary>
        [DispId(103)]
        bool ServiceAcknowledge { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(103)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall)] [DispId(103)] set; }

        [DispId(104)]
        bool UserAcknowledge { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(104)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall)] [DispId(104)] set; }

        /// <summary>
        /// Code is unsigned, so values above Int32.MaxValue arrive intact but need an explicit
        /// conversion before being stored into an int.
        /// </summary>
        [DispId(111)]
        uint Code { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(111)] get; }

        /// <summary>
        /// MarshalAs Interface returns the object as a COM interface pointer wrapped in a runtime
        /// callable wrapper. That wrapper keeps the native object referenced until it is collected
        /// or released with Marshal.ReleaseComObject.
        /// </summary>
        [DispId(112)]
        ISculiMessageAdditionalInfoCollection AdditionalInfos { [return: MarshalAs(UnmanagedType.Interface)] [MethodImpl(MethodImplOptions.InternalCall)] [DispId(112)] get; }

        [DispId(113)]
        ISculiMessageGroup Group { [return: MarshalAs(UnmanagedType.Interface)] [MethodImpl(MethodImplOptions.InternalCall)] [DispId(113)] get; }

        [DispId(114)]
        ISculiMessagePriority Priority { [return: MarshalAs(UnmanagedType.Interface)] [MethodImpl(MethodImplOptions.InternalCall)] [DispId(114)] get; }
    }
    
    /// <summary>
    /// State is read through the four properties, while changes go through the methods, most of
    /// which receive the plugin making the call.
    /// </summary>
    [Guid("E0B8C408-79B8-4129-809B-F4D77DF13FA3")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface ISculiStatusBar
    {
        [DispId(101)]
        string Text { [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall)] [DispId(101)] get; }

        [DispId(102)]
        int Progress { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(102)] get; }

        [DispId(103)]
        bool LastWasError { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(103)] get; }

        [DispId(104)]
        ISculiPlugin Owner { [return: MarshalAs(UnmanagedType.Interface)] [MethodImpl(MethodImplOptions.InternalCall)] [DispId(104)] get; }

        /// <summary>
        /// The bool is the COM retval, not an HRESULT. No member of these interfaces uses
        /// PreserveSig, so a failing HRESULT from the native side is raised as an exception
        /// instead.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(110)]
        bool SetOwner([In, MarshalAs(UnmanagedType.Interface)] ISculiPlugin Plugin);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(111)]
        void SetText([In, MarshalAs(UnmanagedType.Interface)] ISculiPlugin Plugin, [In, MarshalAs(UnmanagedType.BStr)] string Value);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(112)]
        void SetError([In, MarshalAs(UnmanagedType.Interface)] ISculiPlugin Plugin, [In, MarshalAs(UnmanagedType.BStr)] string Value);

        /// <summary>
        /// ProThousand is passed through as a plain int; the declaration sets no range, so any
        /// bounds are left to the native implementation.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(113)]
        void SetProgress([In, MarshalAs(UnmanagedType.Interface)] ISculiPlugin Plugin, [In] int ProThousand);

        /// <summary>
        /// Unlike the other setters of this interface, ShowConnectionState takes no plugin
        /// argument.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(115)]
        void ShowConnectionState([In] TSculiConnectionState State);
    }
    
    /// <summary>
    /// A single parameterless call with no return value; any failure reaches the caller only as an
    /// exception from the interop layer.
    /// </summary>
    [Guid("AA5B7CF4-DABB-482E-AB1E-9F923A170347")]
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface ISculiSynchronizeable
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(101)]
        void Synchronize();
    }
    
    /// <summary>
    /// Exposes a token's descriptive strings, its certificates by index and three query calls;
    /// every property here is read-only.
    /// </summary>
    [Guid("7B6AFC86-F2CF-4874-8A8A-7870AEF976CA")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface ISculiToken
    {
        [DispId(100)]
        TSculiTokenEnum HardwareType { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(100)] get; }

        [DispId(102)]
        string SerialNumber { [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall)] [DispId(102)] get; }

        [DispId(103)]
        string Description { [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall)] [DispId(103)] get; }

        [DispId(104)]
        string CardName { [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall)] [DispId(104)] get; }

        [DispId(105)]
        string HashString { [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall)] [DispId(105)] get; }

        /// <summary>
        /// IndexerName exposes the indexer as Certificates to COM and other languages, while C#
        /// code still writes token[index]. The index is a uint, so a signed int loop counter needs
        /// a cast.
        /// </summary>
        [IndexerName("Certificates")]
        [DispId(200)]
        ISculiCertificate this[[In] uint Index] { [return: MarshalAs(UnmanagedType.Interface)] [MethodImpl(MethodImplOptions.InternalCall)] [DispId(200)] get; }

        /// <summary>
        /// CertificateCount is also a uint, so a loop from zero up to it needs no sign conversion.
        /// </summary>
        [DispId(201)]
        uint CertificateCount { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(201)] get; }

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(300)]
        bool Ping();

        /// <summary>
        /// Both lookups return unsigned values; GetLevel takes its key as a BSTR, while
        /// GetStaticPermission takes a uint.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(400)]
        uint GetLevel([In, MarshalAs(UnmanagedType.BStr)] string LiUID);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(401)]
        uint GetStaticPermission([In] uint permission);

        [DispId(410)]
        bool Valid { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(410)] get; }
    }
    
    /// <summary>
    /// Trace takes the calling plugin and a severity along with the text, Log takes only the text,
    /// and SaveToFile takes a file name and returns a bool.
    /// </summary>
    [Guid("76B5B0BC-84AE-4600-A048-89BB8214A86F")]
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface ISculiTracer
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(101)]
        void Trace([In, MarshalAs(UnmanagedType.Interface)] ISculiPlugin Plugin, [In] TSculiTraceSeverity Severity, [In, MarshalAs(UnmanagedType.BStr)] string Message);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(102)]
        void Log([In, MarshalAs(UnmanagedType.BStr)] string Message);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(103)]
        bool SaveToFile([In, MarshalAs(UnmanagedType.BStr)] string FileName);
    }
    
    /// <summary>
    /// StartTransaction returns a bool, while the rollback and commit calls return nothing, so
    /// their failures surface only as exceptions.
    /// </summary>
    [Guid("FF7C44D1-E8BE-4A4D-8CBE-7471BBCDBA6B")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface ISculiTransaction
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(100)]
        bool StartTransaction();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(101)]
        void RollbackTransaction();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(102)]
        void CommitTransaction();
    }
    
    /// <summary>
    /// SupportedEvents, Triggered and Writeable are read-only; Active is the only property with a
    /// setter.
    /// </summary>
    [Guid("B6AE7A7E-B0A2-4CC0-96B6-262830E22938")]
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface ISculiTrigger
    {
        [DispId(100)]
        TTriggerEvent SupportedEvents { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(100)] get; }

        [DispId(110)]
        bool Active { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(110)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall)] [DispId(110)] set; }

        [DispId(120)]
        bool Triggered { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(120)] get; }

        [DispId(130)]
        bool Writeable { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(130)] get; }
    }
    
    /// <summary>
    /// The array views ISculiVariable1D and ISculiVariable2D do not inherit from this interface.
    /// Moving between them is therefore a cast, which makes the runtime call QueryInterface and
    /// throws InvalidCastException when the object lacks that interface.
    /// </summary>
    [ComImport]
    [Guid("FF7C44D1-E8BE-4A4D-8CBE-7471BBCDBA6A")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface ISculiVariable
    {
        [DispId(101)]
        TSculiVariableCategory Category { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(101)] get; }

        [DispId(102)]
        string Address { [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall)] [DispId(102)] get; }

        [DispId(103)]
        string Identifier { [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall)] [DispId(103)] get; }

        [DispId(104)]
        string Description { [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall)] [DispId(104)] get; }

        [DispId(105)]
        bool Writeable { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(105)] get; }

        [DispId(106)]
        TSculiVariableState State { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(106)] get; }

        /// <summary>
        /// Forced is the one writable property of this interface; its setter takes the value as an
        /// In parameter.
        /// </summary>
        [DispId(107)]
        bool Forced { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(107)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall)] [DispId(107)] set; }

        [DispId(108)]
        int ValueAge { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(108)] get; }

        [DispId(110)]
        TSculiVariableVisibility Visibility { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(110)] get; }

        [DispId(111)]
        bool SafetyCritical { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(111)] get; }

        [DispId(115)]
        string Hyperlink { [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall)] [DispId(115)] get; }

        [DispId(116)]
        bool WritePending { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(116)] get; }

        [DispId(117)]
        bool WriteSuccess { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(117)] get; }

        /// <summary>
        /// Takes the language as a BSTR argument, unlike the Description property, which takes
        /// none; the result also comes back as a BSTR.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(118)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string DescriptionByLanguage([In, MarshalAs(UnmanagedType.BStr)] string isoLanguage);

        [DispId(120)]
        ISculiVariableProvider Provider { [return: MarshalAs(UnmanagedType.Interface)] [MethodImpl(MethodImplOptions.InternalCall)] [DispId(120)] get; }

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(130)]
        void Update();
    }
    
    /// <summary>
    /// The first seven members use the same DispIds (150 to 156) as ISculiVariable2D. Late-bound
    /// callers can therefore read type, default, range, unit and format by the same IDs on either
    /// interface.
    /// </summary>
    [Guid("F596C9BC-F051-4E66-A701-DC2F27D84D28")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface ISculiVariable1D
    {
        [DispId(150)]
        TVariableValueType ValueType { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(150)] get; }

        /// <summary>
        /// UnmanagedType.Struct marshals the object as a VARIANT, so the returned value's runtime
        /// type (int, double, string and so on) follows the VARIANT type the native side fills in.
        /// Check the type before casting.
        /// </summary>
        [DispId(151)]
        object DefaultValue { [return: MarshalAs(UnmanagedType.Struct)] [MethodImpl(MethodImplOptions.InternalCall)] [DispId(151)] get; }

        [DispId(152)]
        object RangeMin { [return: MarshalAs(UnmanagedType.Struct)] [MethodImpl(MethodImplOptions.InternalCall)] [DispId(152)] get; }

        [DispId(153)]
        object RangeMax { [return: MarshalAs(UnmanagedType.Struct)] [MethodImpl(MethodImplOptions.InternalCall)] [DispId(153)] get; }

        [DispId(154)]
        string PhysicalUnit { [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall)] [DispId(154)] get; }

        [DispId(155)]
        string DefaultFormat { [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall)] [DispId(155)] get; }

        [DispId(156)]
        TVariableValueType DataType { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(156)] get; }

        [DispId(201)]
        int Count { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(201)] get; }
        
        /// <summary>
        /// The index is a signed int, matching Count, and get and set share DispId 202. IndexerName
        /// makes the property visible as Value outside C#. Written values go in as VARIANTs.
        /// </summary>
        [DispId(202)]
        [IndexerName("Value")]
        object this[[In] int Index] { [return: MarshalAs(UnmanagedType.Struct)] [MethodImpl(MethodImplOptions.InternalCall)] [DispId(202)] get; [param: In, MarshalAs(UnmanagedType.Struct)] [MethodImpl(MethodImplOptions.InternalCall)] [DispId(202)] set; }
    }
    
    /// <summary>
    /// Repeats the descriptive members of ISculiVariable1D, but replaces Count with the X property.
    /// </summary>
    [Guid("2A595EFE-2413-4978-B9A5-1D4670B65C8F")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface ISculiVariable2D
    {
        [DispId(150)]
        TVariableValueType ValueType { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(150)] get; }

        [DispId(151)]
        object DefaultValue { [return: MarshalAs(UnmanagedType.Struct)] [MethodImpl(MethodImplOptions.InternalCall)] [DispId(151)] get; }

        [DispId(152)]
        object RangeMin { [return: MarshalAs(UnmanagedType.Struct)] [MethodImpl(MethodImplOptions.InternalCall)] [DispId(152)] get; }

        [DispId(153)]
        object RangeMax { [return: MarshalAs(UnmanagedType.Struct)] [MethodImpl(MethodImplOptions.InternalCall)] [DispId(153)] get; }

        [DispId(154)]
        string PhysicalUnit { [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall)] [DispId(154)] get; }

        [DispId(155)]
        string DefaultFormat { [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall)] [DispId(155)] get; }

        [DispId(156)]
        TVariableValueType DataType { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(156)] get; }

        /// <summary>
        /// X returns a separate ISculiVariableArray object as a COM interface pointer, where the
        /// one-dimensional interface returns an int count.
        /// </summary>
        [DispId(201)]
        ISculiVariableArray X { [return: MarshalAs(UnmanagedType.Interface)] [MethodImpl(MethodImplOptions.InternalCall)] [DispId(201)] get; }
        
        /// <summary>
        /// This indexer takes the single index iX, the same shape as the one-dimensional indexer,
        /// under the same DispId 202 and the name Value.
        /// </summary>
        [DispId(202)]
        [IndexerName("Value")]
        object this[[In] int iX] { [return: MarshalAs(UnmanagedType.Struct)] [MethodImpl(MethodImplOptions.InternalCall)] [DispId(202)] get; [param: In, MarshalAs(UnmanagedType.Struct)] [MethodImpl(MethodImplOptions.InternalCall)] [DispId(202)] set; }
    }
}
