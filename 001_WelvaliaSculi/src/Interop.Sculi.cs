/*
 * Declares the COM interfaces through which managed code reads a message model held by a COM
 * object; nothing here has a managed body, so every getter and setter becomes a call into that
 * object. Each collection interface has the same shape: an int indexer paired with an int count. A
 * message hands out such collections for its source texts and additional infos, and each
 * additional info holds its own values collection plus a further additional-info collection, so
 * that data forms a tree. A message definition gives per-language text, and in the filter item
 * definition every property can be both read and written.
 */
namespace Welvalia.Sculi
{
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics.CodeAnalysis;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;
    
    
    /// <summary>
    /// ComImport with this Guid makes the runtime obtain the interface from the COM object by that
    /// identifier, so the GUID must match the one in the type library. TypeLibType 4160 is the
    /// FDual (64) and FDispatchable (4096) flags combined. With no InterfaceType attribute the
    /// interface is treated as dual, so members map to vtable slots in declaration order (a getter
    /// before its setter). Reordering or inserting members shifts every later slot and breaks
    /// early-bound calls.
    /// </summary>
    [ComImport()]
    [Guid("A358FD00-6338-41EB-8998-434922AF187E")]
    [TypeLibType(((short)(4160)))]
    public interface ISculiLocaleTextCollection
    {
        /// <summary>
        /// IndexerName changes only the metadata name of the indexer from Item to LocaleText; C#
        /// callers still use brackets. The property and its getter carry the same DispId so
        /// late-bound and early-bound access reach one member.
        /// </summary>
        [DispId(101)]
        [IndexerName("LocaleText")]
        ISculiLocaleText this[[In()] int Index]
        {
            // InternalCall marks the accessor as supplied by the runtime's COM call rather than by
            // managed code. Marshalling as Interface hands back the returned COM pointer wrapped
            // as a runtime callable wrapper.
            [DispId(101)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// The count is an int, the same type as the indexer's parameter, so it can bound a loop
        /// over the indexer without a cast.
        /// </summary>
        [DispId(102)]
        int LocaleTextCount
        {
            [DispId(102)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
    }
}

namespace Welvalia.Sculi
{
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics.CodeAnalysis;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;
    
    
    /// <summary>
    /// Almost every member is read-only. Only the two acknowledge flags can be written back. The
    /// DispIds fall into bands: 100s for flags, code and related objects, 200s for time data, 300s
    /// for stacking, 400s for origin, 500 for source texts and 901 for the main text.
    /// </summary>
    [ComImport()]
    [Guid("728FD2CA-FD45-4C87-AFDE-6B43781CEB22")]
    [TypeLibType(((short)(4160)))]
    public interface ISculiMessage
    {
        /// <summary>
        /// Declared without MarshalAs, a bool on a COM interface is marshalled by default as a
        /// VARIANT_BOOL, two bytes wide, rather than a four-byte Win32 BOOL.
        /// </summary>
        [DispId(101)]
        bool Deactive
        {
            [DispId(101)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
        
        [DispId(102)]
        bool FirstSinceStartup
        {
            [DispId(102)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
        
        /// <summary>
        /// Having a setter, unlike the flags above it, a write here is a call that passes the new
        /// value into the COM object. The getter and setter occupy adjacent vtable slots in this
        /// order.
        /// </summary>
        [DispId(103)]
        bool ServiceAcknowledge
        {
            [DispId(103)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(103)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In()]
            set;
        }
        
        [DispId(104)]
        bool UserAcknowledge
        {
            [DispId(104)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(104)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In()]
            set;
        }
        
        /// <summary>
        /// Code is an unsigned 32-bit value, the same type as Code on ISculiMessageDefinition.
        /// </summary>
        [DispId(111)]
        uint Code
        {
            [DispId(111)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
        
        /// <summary>
        /// AdditionalInfos and AdditionalInfosInitial return the same collection type but use
        /// separate DispIds (112 and 113), so each is its own call into the COM object.
        /// </summary>
        [DispId(112)]
        ISculiMessageAdditionalInfoCollection AdditionalInfos
        {
            [DispId(112)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        [DispId(113)]
        ISculiMessageAdditionalInfoCollection AdditionalInfosInitial
        {
            [DispId(113)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        [DispId(114)]
        ISculiMessageGroup Group
        {
            [DispId(114)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        [DispId(115)]
        ISculiMessagePriority Priority
        {
            [DispId(115)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// TimeStamp, LastPackedOccurenceTimeStamp and FaultDuration all return ISculiMessageTime,
        /// so a duration comes back through the same interface as the points in time.
        /// </summary>
        [DispId(201)]
        ISculiMessageTime TimeStamp
        {
            [DispId(201)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// The occurrence count is unsigned, so it is never negative, and it is returned as a plain
        /// value with no interface wrapper.
        /// </summary>
        [DispId(202)]
        uint NumberOfPackedOccurences
        {
            [DispId(202)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
        
        [DispId(203)]
        ISculiMessageTime LastPackedOccurenceTimeStamp
        {
            [DispId(203)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        [DispId(204)]
        ISculiMessageTime FaultDuration
        {
            [DispId(204)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        [DispId(301)]
        uint StackIndex
        {
            [DispId(301)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
        
        /// <summary>
        /// The stacked-message indexer takes an int while StackedMessageCount is a uint. A loop
        /// bounded by the count therefore has to cast one side, for example
        /// (int)StackedMessageCount.
        /// </summary>
        [DispId(302)]
        [IndexerName("StackedMessage")]
        ISculiStackedMessage this[[In()] int Index]
        {
            [DispId(302)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        [DispId(303)]
        uint StackedMessageCount
        {
            [DispId(303)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
        
        [DispId(401)]
        ISculiMessageOrigin Origin
        {
            [DispId(401)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// For a BStr return the marshaler copies the native BSTR into a managed string and
        /// releases the native one, so callers get an ordinary string.
        /// </summary>
        [DispId(402)]
        string ControlSystemPath
        {
            [DispId(402)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        
        /// <summary>
        /// SourceTexts returns the locale-text collection declared above, which is read through its
        /// LocaleText indexer and LocaleTextCount.
        /// </summary>
        [DispId(501)]
        ISculiLocaleTextCollection SourceTexts
        {
            [DispId(501)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        [DispId(901)]
        string MainText
        {
            [DispId(901)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
    }
}

namespace Welvalia.Sculi
{
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics.CodeAnalysis;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;
    
    
    /// <summary>
    /// Besides its own identity, unit and values, each additional info exposes a nested
    /// AdditionalInfos collection of the same type its parent came from. Walking every entry is
    /// therefore recursive, descending until a collection reports a count of zero.
    /// </summary>
    [ComImport()]
    [Guid("C855DF51-A508-4713-A6C0-D96043BA36D3")]
    [TypeLibType(((short)(4160)))]
    public interface ISculiMessageAdditionalInfo
    {
        [DispId(102)]
        string Identity
        {
            [DispId(102)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        
        [DispId(103)]
        string PhysicalUnit
        {
            [DispId(103)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        
        [DispId(104)]
        ISculiMessageAdditionalInfoValueCollection Values
        {
            [DispId(104)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        [DispId(110)]
        ISculiMessageAdditionalInfoCollection AdditionalInfos
        {
            [DispId(110)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
}

namespace Welvalia.Sculi
{
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics.CodeAnalysis;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;
    
    
    /// <summary>
    /// Shares the indexer-plus-count shape of the locale-text collection. Both a message and an
    /// additional info return this collection, so one traversal routine can serve both levels.
    /// </summary>
    [ComImport()]
    [Guid("8386E797-5522-4DB8-87FF-3FD159055F8D")]
    [TypeLibType(((short)(4160)))]
    public interface ISculiMessageAdditionalInfoCollection
    {
        [DispId(101)]
        [IndexerName("AdditionalInfo")]
        ISculiMessageAdditionalInfo this[[In()] int Index]
        {
            [DispId(101)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        [DispId(102)]
        int AdditionalInfoCount
        {
            [DispId(102)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
    }
}

namespace Welvalia.Sculi
{
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics.CodeAnalysis;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;
    
    
    /// <summary>
    /// Pairs a string value with a string identity. Both are returned as BSTRs and copied into
    /// managed strings.
    /// </summary>
    [ComImport()]
    [Guid("0906B74C-5325-40FA-83E6-E3945E15373F")]
    [TypeLibType(((short)(4160)))]
    public interface ISculiMessageAdditionalInfoValue
    {
        [DispId(101)]
        string Value
        {
            [DispId(101)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        
        [DispId(102)]
        string Identity
        {
            [DispId(102)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
    }
}

namespace Welvalia.Sculi
{
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics.CodeAnalysis;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;
    
    
    /// <summary>
    /// Indexed by int and counted by ValueCount. This is the leaf collection of the additional-info
    /// tree, since its items expose no further collections.
    /// </summary>
    [ComImport()]
    [Guid("C4A7A82F-5043-4B06-ACDD-B8AEE9283945")]
    [TypeLibType(((short)(4160)))]
    public interface ISculiMessageAdditionalInfoValueCollection
    {
        [DispId(101)]
        [IndexerName("Value")]
        ISculiMessageAdditionalInfoValue this[[In()] int Index]
        {
            [DispId(101)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        [DispId(102)]
        int ValueCount
        {
            [DispId(102)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
    }
}

namespace Welvalia.Sculi
{
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics.CodeAnalysis;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;
    
    
    /// <summary>
    /// Lists the languages it holds text for, and through get_Text returns the text for a chosen
    /// language and a deactivate flag.
    /// </summary>
    [ComImport()]
    [Guid("E3F52034-807F-49AD-A687-E04614AA57B0")]
    [TypeLibType(((short)(4160)))]
    public interface ISculiMessageDefinition
    {
        [DispId(101)]
        int LanguageCount
        {
            [DispId(101)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
        
        /// <summary>
        /// Unlike the other indexers this one returns a string rather than an interface. Its
        /// results come back as the same BSTR-marshalled string type that get_Text takes as its
        /// Language argument.
        /// </summary>
        [DispId(102)]
        [IndexerName("Language")]
        string this[[In()] int Index]
        {
            [DispId(102)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        
        [DispId(121)]
        uint Code
        {
            [DispId(121)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
        
        [DispId(131)]
        ISculiMessageGroup Group
        {
            [DispId(131)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// SpecialName together with the get_ prefix marks this as the accessor of a parameterized
        /// property named Text. C# cannot declare named properties with parameters, so C# callers
        /// invoke get_Text(language, deactivate) as a method. The language string is marshalled in
        /// as a BSTR, and the bool as the default VARIANT_BOOL.
        /// </summary>
        [DispId(141)]
        [SpecialName()]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_Text([In()] [MarshalAs(UnmanagedType.BStr)] string Language, [In()] bool Deactivate);
    }
}

namespace Welvalia.Sculi
{
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics.CodeAnalysis;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;
    
    
    /// <summary>
    /// Every property here has both a getter and a setter, and each write is a call into the COM
    /// object. Its members pair by name with ISculiMessage: string expressions for Code, TimeStamp,
    /// group, priority, stack index, additional info and main text, and tri-state values for the
    /// four bool flags.
    /// </summary>
    [ComImport()]
    [Guid("B31528CE-6A18-4671-83C6-7D846DCF1C9F")]
    [TypeLibType(((short)(4160)))]
    public interface ISculiMessageFilterItemDefinition
    {
        /// <summary>
        /// Enabled is a plain read-write bool, marshalled by default as a VARIANT_BOOL like the
        /// other bools in these interfaces.
        /// </summary>
        [DispId(101)]
        bool Enabled
        {
            [DispId(101)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(101)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In()]
            set;
        }
        
        [DispId(102)]
        string Name
        {
            [DispId(102)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(102)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        
        /// <summary>
        /// ExclusionOrInclusion is a single bool holding two modes. Which value selects which mode
        /// is decided by the COM object, not by anything declared here.
        /// </summary>
        [DispId(103)]
        bool ExclusionOrInclusion
        {
            [DispId(103)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(103)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In()]
            set;
        }
        
        /// <summary>
        /// The setter marshals the managed string into a BSTR for the call, and the getter copies
        /// the returned BSTR back. The remaining expression properties follow the same pattern.
        /// </summary>
        [DispId(112)]
        string CodeExpression
        {
            [DispId(112)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(112)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        
        [DispId(113)]
        string TimeStampExpression
        {
            [DispId(113)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(113)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        
        [DispId(114)]
        string TimeStampLastOccurenceExpression
        {
            [DispId(114)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(114)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        
        [DispId(115)]
        string NumberOfOccurencesExpression
        {
            [DispId(115)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(115)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        
        [DispId(116)]
        string GroupExpression
        {
            [DispId(116)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(116)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        
        [DispId(117)]
        string PriorityExpression
        {
            [DispId(117)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(117)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        
        [DispId(121)]
        string StackIndexExpression
        {
            [DispId(121)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(121)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        
        [DispId(122)]
        string AdditionalInfoExpression
        {
            [DispId(122)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(122)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        
        [DispId(123)]
        string MainTextExpression
        {
            [DispId(123)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(123)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        
        /// <summary>
        /// The four tri-state properties (DispIds 201 to 204) take the TSculiTriState type instead
        /// of bool. They line up by name with ISculiMessage's four bool flags at DispIds 101 to
        /// 104.
        /// </summary>
        [DispId(201)]
        TSculiTriState DeactiveExpression
        {
            [DispId(201)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(201)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In()]
            set;
        }
        
        [DispId(202)]
        TSculiTriState FirstSinceStartupExpression
        {
            [DispId(202)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(202)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In()]
            set;
        }
        
        [DispId(203)]
        TSculiTriState ServiceAcknowledgedExpression
        {
            [DispId(203)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(203)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In()]
            set;
        }
        
        [DispId(204)]
        TSculiTriState UserAcknowledgedExpression
        {
            [DispId(204)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(204)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In()]
            set;
        }
    }
}
