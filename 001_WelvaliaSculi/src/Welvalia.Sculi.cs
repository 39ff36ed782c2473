/*
 * Declares .NET views of COM interfaces, so that managed code can call an unmanaged host through
 * runtime callable wrappers. The interfaces cover a plugin list, a plugin context that manages
 * plugins, pages and shared-plugin layout, an RPN trigger builder, a remote-plugin identifier, a
 * security service and a permissions object. No member has a managed body: every call goes through
 * the COM object, with strings marshaled as BSTRs, interface pointers as COM interfaces and object
 * parameters as VARIANTs. The types are linked through returned pointers: the context hands out
 * permissions, whose Security method returns the security service, which in turn builds
 * permissions. Member order and DispIds must match the unmanaged type library.
 */
using System;
using System.Security;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace Welvalia.Sculi
{

	#region Interface ISculiPluginList

	/// <summary>
	/// No InterfaceType attribute is given, so the runtime treats this interface as dual. The Count
	/// getter therefore takes the first vtable slot after the seven IUnknown and IDispatch slots,
	/// followed by the indexer getter and then IndexOf. Inserting or reordering members shifts
	/// every later slot, and calls would land on the wrong unmanaged method.
	/// </summary>
	[ComImport, TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable), Guid("ecf0fce9-19b4-4f5f-8d03-8fd1a28684ba")]
	public interface ISculiPluginList
	{
		/// <summary>
		/// Late-bound IDispatch callers find members by this number, so it must equal the dispatch
		/// ID in the type library; the accessor repeats the same value.
		/// </summary>
		[DispId(101)]
		int Count
		{
			[MethodImpl(MethodImplOptions.InternalCall), DispId(101)]
			get;
		}
		/// <summary>
		/// IndexerName renames the indexer's CLR property to Items, while C# callers still write
		/// list[i]; the returned pointer arrives wrapped as a managed ISculiPlugin.
		/// </summary>
		[IndexerName("Items"), DispId(102)]
		ISculiPlugin this[[In] int Index]
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall), DispId(102)]
			get;
		}
		/// <summary>
		/// The plugin crosses as a COM interface pointer, so the argument must be a COM object or a
		/// managed object exposed to COM as ISculiPlugin.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(103)]
		int IndexOf([In, MarshalAs(UnmanagedType.Interface)] ISculiPlugin Plugin);
	}
	#endregion

	#region Interface ISculiPluginsContext

	/// <summary>
	/// Each read-write property here takes two consecutive vtable slots, getter first and then
	/// setter, so the slot layout follows the accessor order written below as well as the member
	/// order.
	/// </summary>
	[ComImport, TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable), Guid("9b0f793a-a59f-4690-91bf-a47bba63dbed")]
	public interface ISculiPluginsContext
	{
		[DispId(101)]
		int WindowHandle
		{
			[MethodImpl(MethodImplOptions.InternalCall), DispId(101)]
			get;
		}

		/// <summary>
		/// The getter's returned BSTR is turned into a managed string and freed by the marshaler;
		/// the setter passes a temporary BSTR copy of the value.
		/// </summary>
		[DispId(102)]
		string Name
		{
			[return: MarshalAs(UnmanagedType.BStr)]
			[MethodImpl(MethodImplOptions.InternalCall), DispId(102)]
			get;
			[param: In, MarshalAs(UnmanagedType.BStr)]
			[MethodImpl(MethodImplOptions.InternalCall), DispId(102)]
			set;
		}

		[DispId(103)]
		string CustomIdentifier
		{
			[return: MarshalAs(UnmanagedType.BStr)]
			[MethodImpl(MethodImplOptions.InternalCall), DispId(103)]
			get;
			[param: In, MarshalAs(UnmanagedType.BStr)]
			[MethodImpl(MethodImplOptions.InternalCall), DispId(103)]
			set;
		}

		[DispId(104)]
		string ConnectionInfo
		{
			[return: MarshalAs(UnmanagedType.BStr)]
			[MethodImpl(MethodImplOptions.InternalCall), DispId(104)]
			get;
			[param: In, MarshalAs(UnmanagedType.BStr)]
			[MethodImpl(MethodImplOptions.InternalCall), DispId(104)]
			set;
		}

		/// <summary>
		/// The setter passes the interface pointer behind the managed object, and the getter wraps
		/// whatever pointer comes back.
		/// </summary>
		[DispId(105)]
		ISculiPluginConnection Connection
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall), DispId(105)]
			get;
			[param: In, MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall), DispId(105)]
			set;
		}

		[DispId(106)]
		string LiUID
		{
			[return: MarshalAs(UnmanagedType.BStr)]
			[MethodImpl(MethodImplOptions.InternalCall), DispId(106)]
			get;
		}

		[DispId(107)]
		ISculiSecurityPermissions Permissions
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall), DispId(107)]
			get;
		}

		[DispId(108)]
		ISculiVariableGroupManager GroupManager
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall), DispId(108)]
			get;
		}

		[DispId(109)]
		ISculiPhysicalUnitTranslator UnitTranslator
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall), DispId(109)]
			get;
		}

		/// <summary>
		/// Plugin is a method taking an index rather than an indexer, so callers write
		/// context.Plugin(i); PluginCount is the matching count.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(110)]
		[return: MarshalAs(UnmanagedType.Interface)]
		ISculiPlugin Plugin([In] int Index);

		[DispId(111)]
		int PluginCount
		{
			[MethodImpl(MethodImplOptions.InternalCall), DispId(111)]
			get;
		}

		/// <summary>
		/// No member uses PreserveSig, so a failing HRESULT from the unmanaged side surfaces as a
		/// managed exception rather than a return value.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(112)]
		void DeletePlugin([In] int Index);
		[MethodImpl(MethodImplOptions.InternalCall), DispId(113)]
		void ExtractPlugin([In] int Index);
		[MethodImpl(MethodImplOptions.InternalCall), DispId(114)]
		void AddPlugin([In, MarshalAs(UnmanagedType.Interface)] ISculiPlugin Value);
		/// <summary>
		/// The returned page pointer is wrapped as a managed ISculiVisualPluginPage.
		/// </summary>
		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(115)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		ISculiVisualPluginPage AddVisualPlugin([In, MarshalAs(UnmanagedType.Interface)] ISculiPlugin Plugin);
		[MethodImpl(MethodImplOptions.InternalCall), DispId(116)]
		int IndexOfPlugin([In, MarshalAs(UnmanagedType.Interface)] ISculiPlugin Plugin);

		[DispId(117)]
		ISculiPlugin SharedPlugin
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall), DispId(117)]
			get;
			[param: In, MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall), DispId(117)]
			set;
		}

		/// <summary>
		/// A bool on a COM interface marshals by default as VARIANT_BOOL, so true crosses as -1 and
		/// false as 0, and any nonzero value read back becomes true.
		/// </summary>
		[DispId(118)]
		bool SharedPluginVisible
		{
			[MethodImpl(MethodImplOptions.InternalCall), DispId(118)]
			get;
			[param: In]
			[MethodImpl(MethodImplOptions.InternalCall), DispId(118)]
			set;
		}

		[DispId(119)]
		int SharedPluginWidth
		{
			[MethodImpl(MethodImplOptions.InternalCall), DispId(119)]
			get;
			[param: In]
			[MethodImpl(MethodImplOptions.InternalCall), DispId(119)]
			set;
		}

		/// <summary>
		/// The enum crosses as its underlying integer, so the managed enum's numeric values must
		/// match the ones the host uses.
		/// </summary>
		[DispId(120)]
		TSculiSharedPluginVisualStyle SharedPluginVisualStyle
		{
			[MethodImpl(MethodImplOptions.InternalCall), DispId(120)]
			get;
			[param: In]
			[MethodImpl(MethodImplOptions.InternalCall), DispId(120)]
			set;
		}

		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(121)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		ISculiVisualPluginPage Page([In] int Index);

		[DispId(122)]
		int PageCount
		{
			[MethodImpl(MethodImplOptions.InternalCall), DispId(122)]
			get;
		}

		[DispId(123)]
		int ActivePageIndex
		{
			[MethodImpl(MethodImplOptions.InternalCall), DispId(123)]
			get;
			[param: In]
			[MethodImpl(MethodImplOptions.InternalCall), DispId(123)]
			set;
		}

		[DispId(124)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void DeletePage([In] int Index);
		/// <summary>
		/// The search methods each take a starting index and a key, which is a BSTR name, a factory
		/// interface pointer or a BSTR identifier, and return an int.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(125)]
		int FindPluginByName([In] int FromIndex, [In, MarshalAs(UnmanagedType.BStr)] string PluginName);
		[DispId(126)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int FindPluginByFactory([In] int FromIndex, [In, MarshalAs(UnmanagedType.Interface)] ISculiPluginFactory PluginFactory);
		[DispId(127)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int FindPluginByIdentifier([In] int FromIndex, [In, MarshalAs(UnmanagedType.BStr)] string Identifier);
		[MethodImpl(MethodImplOptions.InternalCall), DispId(128)]
		int FindPluginPage([In, MarshalAs(UnmanagedType.Interface)] ISculiPlugin Plugin);

		[DispId(129)]
		ISculiStatusBar StatusBar
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall), DispId(129)]
			get;
		}

		[DispId(130)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void CloseAll();
		[MethodImpl(MethodImplOptions.InternalCall), DispId(131)]
		void UpdateActionsState();
		[MethodImpl(MethodImplOptions.InternalCall), DispId(132)]
		void RefreshPluginActions();
		[MethodImpl(MethodImplOptions.InternalCall), DispId(133)]
		void RefreshContextActions();
		[DispId(134)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void RefreshWindowTitle();
		/// <summary>
		/// Prm1 and Prm2 are VARIANTs passed by reference. The managed value is converted to a
		/// VARIANT (an int 5 crosses as VT_I4), the callee may replace it, and the resulting value
		/// is converted back into the caller's variable.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(135)]
		void DispatchEvent([In] TSculiPluginEvent Event, [In, Out, MarshalAs(UnmanagedType.Struct)] ref object Prm1, [In, Out, MarshalAs(UnmanagedType.Struct)] ref object Prm2);

		[DispId(136)]
		ISculi Sculi
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall), DispId(136)]
			get;
		}

		[DispId(137)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int GetActionsPanel();
	}
	#endregion

	#region Interface ISculiRPNTrigger

	/// <summary>
	/// This is a dual interface whose slots follow the order Clear, AddCondition, AddOperator; its
	/// DispIds start at 100, since they only have to match the type library.
	/// </summary>
	[ComImport, Guid("492c12e5-3efb-426a-9f30-2e57c00290a1"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	public interface ISculiRPNTrigger
	{
		[DispId(100)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Clear();
		[DispId(101)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void AddCondition([In] TTriggerCondition aCondition);
		[MethodImpl(MethodImplOptions.InternalCall), DispId(102)]
		void AddOperator([In] TTriggerChainOperator anOperator);
	}
	#endregion

	#region Interface ISculiRemotePlugin

	/// <summary>
	/// Casting a wrapper to this type performs QueryInterface for this Guid, so the cast fails
	/// unless the COM object supports the interface.
	/// </summary>
	[ComImport, Guid("cbbb466e-fd74-4dbc-a62c-3b243cf1c69b"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	public interface ISculiRemotePlugin
	{
		[DispId(121)]
		string ActionsProviderIdentifier
		{
			[return: MarshalAs(UnmanagedType.BStr)]
			[MethodImpl(MethodImplOptions.InternalCall), DispId(121)]
			get;
		}
	}
	#endregion

	#region Interface ISculiSecurity

	/// <summary>
	/// Vtable slots follow declaration order, not DispId numbers, so the jumps from 106 to 161 and
	/// from 182 to 201 leave no gaps in the vtable.
	/// </summary>
	[ComImport, Guid("1d7ff7c0-d58d-4b67-89b5-2e2c623ee4fe"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	public interface ISculiSecurity
	{
		[DispId(101)]
		string ApplicationName
		{
			[return: MarshalAs(UnmanagedType.BStr)]
			[MethodImpl(MethodImplOptions.InternalCall), DispId(101)]
			get;
		}

		[DispId(102)]
		ISculiCertificate Certificate
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall), DispId(102)]
			get;
		}

		[return: MarshalAs(UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall), DispId(103)]
		ISculiToken GetActiveToken();
		[DispId(104)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SelectActiveToken();
		[MethodImpl(MethodImplOptions.InternalCall), DispId(105)]
		bool IsActiveTokenAvailable();
		[DispId(106)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void RefreshActiveToken();
		/// <summary>
		/// Both streams cross as raw IUnknown pointers, which the caller casts to the interface it
		/// needs. OutIStream is in/out, so a caller may pass an existing object and receive a
		/// different one back.
		/// </summary>
		[DispId(161)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Decrypt([In, MarshalAs(UnmanagedType.IUnknown)] object InIStream, [In, Out, MarshalAs(UnmanagedType.IUnknown)] ref object OutIStream, [In, MarshalAs(UnmanagedType.BStr)] string PassPhrase);
		[DispId(162)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Encrypt([In, MarshalAs(UnmanagedType.IUnknown)] object InIStream, [In, Out, MarshalAs(UnmanagedType.IUnknown)] ref object OutIStream, [In, MarshalAs(UnmanagedType.BStr)] string PassPhrase);

		[DispId(165)]
		TSculiSecurityMode SecurityMode
		{
			[MethodImpl(MethodImplOptions.InternalCall), DispId(165)]
			get;
		}

		[DispId(170)]
		uint EntityCount
		{
			[MethodImpl(MethodImplOptions.InternalCall), DispId(170)]
			get;
		}
		/// <summary>
		/// IndexerName exposes this as the EntityName property, which C# callers read as
		/// security[handle] with a uint handle.
		/// </summary>
		[IndexerName("EntityName"), DispId(171)]
		string this[[In] uint Handle]
		{
			[return: MarshalAs(UnmanagedType.BStr)]
			[DispId(171)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		/// <summary>
		/// A parameterized property with its own name cannot be declared in C#. These members are
		/// therefore plain methods with SpecialName and get_ names, and C# calls them as methods,
		/// for example security.get_EntityDescription(h).
		/// </summary>
		[return: MarshalAs(UnmanagedType.BStr)]
		[DispId(172), SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		string get_EntityDescription([In] uint Handle);
		/// <summary>
		/// This returns an int, while EntityName and get_EntityDescription take uint, so the result
		/// needs a cast before it is passed back to them.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(173)]
		int get_EntityHandle([In, MarshalAs(UnmanagedType.BStr)] string Name);
		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(181)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		ISculiSecurityPermissions BuildPermissions([In, MarshalAs(UnmanagedType.BStr)] string LiUID);
		[DispId(182)]
		[return: MarshalAs(UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		ISculiSecurityPermissions BuildGlobalPermissions();
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(201)]
		string get_AccessCode([In, MarshalAs(UnmanagedType.BStr)] string systemCode);
		/// <summary>
		/// curDate is a VARIANT passed by reference; a managed DateTime placed in it crosses as
		/// VT_DATE.
		/// </summary>
		[return: MarshalAs(UnmanagedType.BStr)]
		[DispId(202), SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		string get_AccessCodeSystem3([In, MarshalAs(UnmanagedType.BStr)] string systemCode, [In, MarshalAs(UnmanagedType.Struct)] ref object curDate);
		[return: MarshalAs(UnmanagedType.BStr)]
		[DispId(203), SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		string get_Litronic3Code([In, MarshalAs(UnmanagedType.BStr)] string systemCode);
		/// <summary>
		/// The result is a VARIANT_BOOL, returned as a managed bool.
		/// </summary>
		[DispId(204)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool TemporaryAccessCode([In, MarshalAs(UnmanagedType.BStr)] string AccessCode, [In, MarshalAs(UnmanagedType.Struct)] ref object curDate);
		[DispId(205)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void ClearTokensCacheList();
		[DispId(206)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void UpdatePluggedTokenList();
	}
	#endregion

	#region Interface ISculiSecurityPermissions

	[ComImport, TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable), Guid("a74630ba-4f9b-4bec-b30d-978b10dc5c29")]
	public interface ISculiSecurityPermissions
	{
		[DispId(100)]
		string LiUID
		{
			[return: MarshalAs(UnmanagedType.BStr)]
			[DispId(100)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(101)]
		string Token
		{
			[return: MarshalAs(UnmanagedType.BStr)]
			[MethodImpl(MethodImplOptions.InternalCall), DispId(101)]
			get;
		}

		/// <summary>
		/// EntityGranted, GrantedEntitiesCount and GrantedEntity all take an LiUID, so a listing
		/// pairs the count with indexed reads for the same LiUID.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(200)]
		bool EntityGranted([In, MarshalAs(UnmanagedType.BStr)] string LiUID, [In] uint Entity);

		[DispId(250)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		uint GrantedEntitiesCount([In, MarshalAs(UnmanagedType.BStr)] string LiUID);
		[MethodImpl(MethodImplOptions.InternalCall), DispId(251)]
		uint GrantedEntity([In, MarshalAs(UnmanagedType.BStr)] string LiUID, [In] uint Index);

		/// <summary>
		/// Security returns ISculiSecurity, whose BuildPermissions and BuildGlobalPermissions
		/// methods return this interface, so either object can reach the other.
		/// </summary>
		[return: MarshalAs(UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall), DispId(300)]
		ISculiSecurity Security();
	}
	#endregion
}
