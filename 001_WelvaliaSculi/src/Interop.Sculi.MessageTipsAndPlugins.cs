/*
 * Declares the managed views of COM interfaces that a Sculi server implements, so .NET code can
 * read message metadata (tip classes, tips, priorities, origins, group trees), receive
 * message-provider callbacks, and drive plugins, offline plugins and package items. Each interface
 * is marked ComImport with a fixed Guid, so the runtime never creates these objects itself; it
 * wraps interface pointers handed over by the server and calls through the vtable or, for
 * late-bound clients, by DispId. The interfaces lead into each other: a tip class definition
 * yields a tip class per language, a tip points at its tip class, a group at its owner and
 * sub-groups, and factories build ISculiPlugin objects from an ISculi. Member order, DispIds and
 * marshaling attributes must match the server's definitions exactly.
 */
namespace Welvalia.Sculi
{

    using System;
    using System.Runtime.InteropServices;

#pragma warning disable 1591

    /// <summary>
    /// Sculi TipClasses and Tips
    /// </summary>
    [ComImport]
    [Guid("A4E41566-9DAB-4555-9402-29FB9A3EB18F")]
    [TypeLibType(4160)]
    public interface ISculiMessageTipClassDefinition
    {
        /// <summary>
        /// Members of these dual interfaces occupy vtable slots in declaration order, so
        /// LanguageCount must stay first; inserting, moving or deleting any member shifts every
        /// later slot and makes early-bound calls reach the wrong server method, while the DispId
        /// only keeps late-bound callers correct.
        /// </summary>
        [DispId(101)]
        int LanguageCount { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), DispId(101)] get; }
        /// <summary>
        /// IndexerName exposes the indexer as Language to languages without indexer syntax; in C#
        /// it is read as definition[i], giving one language string per integer index, and it pairs
        /// with LanguageCount above.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Language")]
        [DispId(102)]
        string this[[In] int Index] { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), DispId(102)] get; }
        /// <summary>
        /// Id is a uint here, while ISculiMessageTipClass.Id is an int; each width has to match the
        /// server's declaration, so any conversion between them happens in calling code.
        /// </summary>
        [DispId(201)]
        uint Id { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), DispId(201)] get; }
        [DispId(202)]
        string Identifier { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), DispId(202)] get; }
        /// <summary>
        /// get_TipClass is an ordinary method marked SpecialName rather than a C# property because
        /// it takes a BSTR argument, and C# can declare no named property with a parameter; callers
        /// invoke it directly, for example def.get_TipClass(def[0]) for the first language the
        /// definition reports.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.CompilerServices.SpecialName]
        [DispId(301)]
        ISculiMessageTipClass get_TipClass([In, MarshalAs(UnmanagedType.BStr)] string Language);
    }

    /// <summary>
    /// TypeLibType(4160) is the numeric form of TypeLibTypeFlags.FDispatchable | FDual (4096 + 64),
    /// the same flags the plugin connection interface spells out by name, describing an interface
    /// callable both through its vtable and through IDispatch.
    /// </summary>
    [ComImport]
    [Guid("17ED722B-53B6-4698-9DEF-807684B64E69")]
    [TypeLibType(4160)]
    public interface ISculiMessageTipClass
    {
        [DispId(101)]
        int Id { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), DispId(101)] get; }
        [DispId(102)]
        string Identifier { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), DispId(102)] get; }
        /// <summary>
        /// DispIds only have to agree with the server's definition of this interface, so the step
        /// from 102 to 104 is not something to renumber.
        /// </summary>
        [DispId(104)]
        string Description { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), DispId(104)] get; }
    }

    [ComImport]
    [Guid("2B23D9DD-39D1-4CF5-BFE0-7D6C26252FD1")]
    [TypeLibType(4160)]
    public interface ISculiMessageTip
    {
        /// <summary>
        /// Each interface has its own DispId space; the tip's numbering starts at 100 while its
        /// neighbours start at 101, and neither may be shifted to line them up.
        /// </summary>
        [DispId(100)]
        uint Id { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), DispId(100)] get; }
        [DispId(101)]
        ISculiMessageTipClass TipClass { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), DispId(101)] get; }
        [DispId(102)]
        int Priority { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), DispId(102)] get; }
        /// <summary>
        /// Text arrives as a BSTR that the marshaler copies into a managed string and then frees; a
        /// null BSTR comes back as a null string rather than an empty one.
        /// </summary>
        [DispId(103)]
        string Text { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), DispId(103)] get; }
    }

    /// <summary>
    /// Sculi Message Priorities( = Message Types)
    /// </summary>
    [ComImport]
    [Guid("5AF80335-3DC7-47A9-9D39-52EDB0E819C0")]
    [TypeLibType(4160)]
    public interface ISculiMessagePriority
    {
        [DispId(101)]
        int Id { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), DispId(101)] get; }
        [DispId(102)]
        string Identifier { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), DispId(102)] get; }
        /// <summary>
        /// BackgroundColor and ForegroundColor are plain ints; this declaration fixes no colour
        /// format, so turning them into a managed colour type is up to the caller.
        /// </summary>
        [DispId(103)]
        int BackgroundColor { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), DispId(103)] get; }
        [DispId(104)]
        int ForegroundColor { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), DispId(104)] get; }
        [DispId(110)]
        string Description { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), DispId(110)] get; }
    }

    /// <summary>
    /// Sculi Message Origin
    /// </summary>
    [ComImport, Guid("7D08C67F-4BAC-4203-811D-C302A71E9854"), TypeLibType(4160)]
    public interface ISculiMessageOrigin
    {
        [DispId(100)]
        int Id { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), DispId(100)] get; }
        [DispId(101)]
        double TimeStamp { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), DispId(101)] get; }
        [DispId(102)]
        string Description { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), DispId(102)] get; }
        /// <summary>
        /// The module and machine identifiers below are all strings, so they are stored and
        /// compared as text, keeping any leading zeros or non-digit characters the server returns.
        /// </summary>
        [DispId(111)]
        string ModuleIdentificationNumber { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), DispId(111)] get; }
        [DispId(112)]
        string ModuleIdentificationIndex { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), DispId(112)] get; }
        [DispId(113)]
        string ModuleSerialNumber { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), DispId(113)] get; }
        [DispId(121)]
        string MachineSerialNumber { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), DispId(121)] get; }
        [DispId(122)]
        string MachineUniqueID { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), DispId(122)] get; }
        [DispId(123)]
        string MachineLiuid { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), DispId(123)] get; }
    }

    /// <summary>
    /// Sculi Message Group
    /// </summary>
    [ComImport]
    [Guid("2E69885B-3737-4CE6-B25B-4A1D3E56F664")]
    [TypeLibType(4160)]
    public interface ISculiMessageGroup
    {
        [DispId(101)]
        int Id { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), DispId(101)] get; }
        [DispId(102)]
        string Identifier { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), DispId(102)] get; }
        /// <summary>
        /// Depth is reported by the server as an int; nothing here computes it from OwnerGroup.
        /// </summary>
        [DispId(103)]
        int Depth { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), DispId(103)] get; }
        [DispId(104)]
        string Description { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), DispId(104)] get; }
        /// <summary>
        /// Walking upward means reading OwnerGroup repeatedly; the interface sets no bound on that
        /// chain, so the end condition comes from what the server returns.
        /// </summary>
        [DispId(110)]
        ISculiMessageGroup OwnerGroup { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), DispId(110)] get; }
        [DispId(201)]
        int SubGroupCount { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), DispId(201)] get; }
        /// <summary>
        /// SubGroupCount and the SubGroup indexer together form the child list: a recursive walk
        /// reads the count, fetches this[i] for each index, and recurses into every child it gets.
        /// </summary>
        [DispId(202)]
        [System.Runtime.CompilerServices.IndexerName("SubGroup")]
        ISculiMessageGroup this[[In] int Index] { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), DispId(202)] get; }
        /// <summary>
        /// Both lookups pass their string to the server as a BSTR and return its group wrapper;
        /// since neither is marked PreserveSig, a failing HRESULT is thrown as a COMException
        /// instead of being returned.
        /// </summary>
        [DispId(301)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        ISculiMessageGroup FindGroupByIdentifier([In, MarshalAs(UnmanagedType.BStr)] string Identifier);
        [DispId(302)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        ISculiMessageGroup FindGroupByPath([In, MarshalAs(UnmanagedType.BStr)] string Path);
    }

    /// <summary>
    /// Unlike the interfaces above, this one is meant to be implemented on the client side: a
    /// managed class implementing it is handed to the server through a COM-callable wrapper, and
    /// the provider calls these methods on it.
    /// </summary>
    [ComImport]
    [Guid("8C6B75FE-FB45-4E30-A260-A78A43B0A86E")]
    [TypeLibType(4160)]
    public interface ISculiMessageProviderEventHandler
    {
        /// <summary>
        /// Every callback receives the provider it came from, so one handler instance can serve
        /// several providers and still tell them apart; an exception escaping a managed callback
        /// goes back to the provider as a failing HRESULT.
        /// </summary>
        [DispId(101)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnNewMessage([In, MarshalAs(UnmanagedType.Interface)] ISculiMessageProvider Provider, [In, MarshalAs(UnmanagedType.Interface)] ISculiMessage Message);
        [DispId(102)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnMessageUpdated([In, MarshalAs(UnmanagedType.Interface)] ISculiMessageProvider Provider, [In, MarshalAs(UnmanagedType.Interface)] ISculiMessage Message);
        /// <summary>
        /// OnMessagesCleared carries only the provider, no message, so a handler has to drop
        /// whatever it holds for that provider.
        /// </summary>
        [DispId(103)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnMessagesCleared([In, MarshalAs(UnmanagedType.Interface)] ISculiMessageProvider Provider);
        /// <summary>
        /// The async operation arrives as its own interface pointer, wrapped for managed code like
        /// every other interface argument.
        /// </summary>
        [DispId(104)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnAsyncOperationStarted([In, MarshalAs(UnmanagedType.Interface)] ISculiMessageProvider Provider, [In, MarshalAs(UnmanagedType.Interface)] ISculiAsyncOperation AsyncOp);
    }

    /// <summary>
    /// SculiPlugin - PlugInToProgramConnectionPoint Implementation
    /// </summary>
    [ComImport]
    [Guid("A2AC3348-AF5F-49E2-909E-CFE78D9FECF4")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    public interface ISculiPluginConnection
    {
        /// <summary>
        /// Holds the Connection State
        /// </summary>
        [DispId(103)]
        string State { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), DispId(103)] get; }

        /// <summary>
        /// Returns and Sets if the SculiPluginConnection is Connected.
        /// </summary>
        [DispId(201)]
        bool Connected { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), DispId(201)] get; [param: In] [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), DispId(201)] set; }

        /// <summary>
        /// Defines the ConnectionType
        /// </summary>
        [DispId(202)]
        TSculiCnxType ConnectionType { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), DispId(202)] get; }

        /// <summary>
        /// Defines the ControllerType
        /// </summary>
        [DispId(203)]
        TSculiControllerType ControllerType { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), DispId(203)] get; }
    }

    [ComImport, Guid("A81079B7-CD08-45D3-914D-01B0C0148892"), TypeLibType(4160)]
    public interface ISculiPluginFactory
    {
        /// <summary>
        /// Name, Description, Icon and Identifier are all returned as BSTRs and marshaled into
        /// managed strings; Icon is a string, not an image handle or byte data.
        /// </summary>
        [DispId(101)]
        string Name { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), DispId(101)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(102)]
        string Description { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), DispId(102)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(103)]
        string Icon { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), DispId(103)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(200)]
        string Identifier { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), DispId(200)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(203)]
        TSculiPluginCategory Category { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), DispId(203)] get; }
        /// <summary>
        /// AfterContextCreated hands the factory an ISculiPluginsContext as an interface pointer;
        /// the factory keeps or ignores it as its own code decides.
        /// </summary>
        [DispId(210)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void AfterContextCreated([In, MarshalAs(UnmanagedType.Interface)] ISculiPluginsContext Context);
        /// <summary>
        /// CreatePlugin receives the ISculi instance and returns the new plugin as an interface
        /// pointer, which managed callers see as a runtime callable wrapper.
        /// </summary>
        [DispId(250)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        ISculiPlugin CreatePlugin([In, MarshalAs(UnmanagedType.Interface)] ISculi Sculi);
    }

    [ComImport, Guid("86FFFF37-E4CF-4F75-B742-EF0E72341E38"), TypeLibType(4160)]
    public interface ISculiNativeVisualPlugin
    {
        /// <summary>
        /// The window handle travels as a 32-bit int rather than IntPtr, so host code converts it
        /// with new IntPtr(handle) before passing it to window APIs.
        /// </summary>
        [DispId(101)]
        int WindowHandle { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), DispId(101)] get; }
        [DispId(103)]
        bool Visible { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), DispId(103)] get; [param: In] [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), DispId(103)] set; }
        /// <summary>
        /// CreateNativeWindow takes the parent window handle in the same int form, and
        /// DestroyNativeWindow below takes no arguments, so the plugin itself holds the handle
        /// between the two calls.
        /// </summary>
        [DispId(121)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void CreateNativeWindow([In] int ParentWindowHandle);
        [DispId(122)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void DestroyNativeWindow();
        [DispId(123)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Activate();
        [DispId(124)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Deactivate();
        /// <summary>
        /// ProcessMessage forwards a window message as three ints: the message number, wParam and
        /// lParam, in that order.
        /// </summary>
        [DispId(130)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void ProcessMessage([In] int Message, [In] int WParam, [In] int LParam);
        /// <summary>
        /// In COM interface methods a bool return is marshaled as VARIANT_BOOL by default, so the
        /// server's VARIANT_TRUE and VARIANT_FALSE map to true and false.
        /// </summary>
        [DispId(131)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool AllowTabSelecting();
    }
    /// <summary>
    /// SCULI Offline PlugIn Factory
    /// </summary>
    [ComImport]
    [Guid("A8630A34-25AF-413D-8431-2C391E5136A1")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    public interface ISculiOfflinePluginFactory
    {
        /// <summary>
        /// Returns the File extensions, supported by the Offline Plugin
        /// </summary>
        [DispId(100)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        string GetFileExtensions();

        /// <summary>
        /// Returns a File extension description
        /// </summary>
        /// <param name="Extension">File extension.</param>
        [DispId(101)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        string GetFileDescription([In] [MarshalAs(UnmanagedType.BStr)] string Extension);

        /// <summary>
        /// Creates the Plugin
        /// </summary>
        [DispId(150)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        ISculiPlugin CreateOfflinePlugin([In] [MarshalAs(UnmanagedType.Interface)] ISculi Sculi);
    }
    /// <summary>
    /// ISculiOfflinePlugin2 adds persistence on top of ISculiOfflinePlugin; callers reach it by
    /// casting an offline plugin wrapper to this interface, which performs a QueryInterface for
    /// this Guid.
    /// </summary>
    [ComImport, Guid("35F6AEF5-93F6-4F3F-B163-C08F9F110560")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    public interface ISculiOfflinePlugin2 : ISculiOfflinePlugin
    {
        /// <summary>
        /// Save and Load take the stream as an object marshaled as IUnknown: whatever is passed
        /// goes over as its IUnknown pointer, and a managed object gets a COM-callable wrapper
        /// first.
        /// </summary>
        [DispId(100)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool Save([In, MarshalAs(UnmanagedType.IUnknown)] object Stream);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [DispId(101)]
        bool Load([In, MarshalAs(UnmanagedType.IUnknown)] object Stream);
        /// <summary>
        /// NeedContext is a read-only flag the server reports; this interface only exposes it and
        /// sets nothing.
        /// </summary>
        [DispId(110)]
        bool NeedContext { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), DispId(110)] get; }
        /// <summary>
        /// Load2 takes the same kind of stream argument as Load but returns an int instead of a
        /// bool.
        /// </summary>
        [DispId(131)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int Load2([In, MarshalAs(UnmanagedType.IUnknown)] object Stream);
    }
    [ComImport]
    [Guid("8663C270-9A99-4D90-B340-6E7ADF3F0C40")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    public interface ISculiPackageItem
    {
        /// <summary>
        /// Name is the only writable member here; both its getter and setter marshal the value as a
        /// BSTR.
        /// </summary>
        [DispId(102)]
        string Name { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), DispId(102)] [return: MarshalAs(UnmanagedType.BStr)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), DispId(102)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        /// <summary>
        /// Size is an unsigned 64-bit value, so code storing it in a long or int needs an explicit
        /// cast.
        /// </summary>
        [DispId(103)]
        ulong Size { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), DispId(103)] get; }
        /// <summary>
        /// Import and Export pass the file name to the server as a BSTR; resolving and opening the
        /// path is done on the server side.
        /// </summary>
        [DispId(110)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Import([In, MarshalAs(UnmanagedType.BStr)] string FileName);
        [DispId(111)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Export([In, MarshalAs(UnmanagedType.BStr)] string FileName);
        /// <summary>
        /// Stream comes back as a bare IUnknown object; casting it to the interface a caller needs
        /// performs a QueryInterface and throws InvalidCastException if the object does not support
        /// that interface.
        /// </summary>
        [DispId(120)]
        object Stream { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), DispId(120)] [return: MarshalAs(UnmanagedType.IUnknown)] get; }
    }
#pragma warning restore 1591
}
