/*
 * Imports the Sculi variable COM interfaces and their enumerations through embedded type
 * equivalence ([ComImport] with [TypeIdentifier]), so every GUID and DispId here must match the
 * type library. ISculiVariable carries a variable's metadata, state, force flag and owning
 * provider. ISculiVariableSingle carries the typed side: value type, default, range, unit, format
 * and the readable and writable Value. The enums give the numeric codes these properties return.
 */
using System;
using System.Runtime.InteropServices;

namespace Welvalia.Sculi
{
    [ComImport]
    [TypeIdentifier()]
    [Guid("FF7C44D1-E8BE-4A4D-8CBE-7471BBCDBA6A")]
    public interface ISculiVariable
    {
        TSculiVariableCategory Category
        {
            [DispId(101)]
            get;
        }

        string Address
        {
            [DispId(102)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        string Identifier
        {
            [DispId(103)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        string Description
        {
            [DispId(104)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        bool Writeable
        {
            [DispId(105)]
            get;
        }

        TSculiVariableState State
        {
            [DispId(106)]
            get;
        }

        /// <summary>
        /// Forced is the only ISculiVariable property with a setter; both accessors share DispId
        /// 107.
        /// </summary>
        bool Forced
        {
            [DispId(107)]
            get;
            [param: In]
            [DispId(107)]
            set;
        }

        int ValueAge
        {
            [DispId(108)]
            get;
        }

        TSculiVariableVisibility Visibility
        {
            [DispId(110)]
            get;
        }

        bool SafetyCritical
        {
            [DispId(111)]
            get;
        }

        string Hyperlink
        {
            [DispId(115)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        bool WritePending
        {
            [DispId(116)]
            get;
        }

        bool WriteSuccess
        {
            [DispId(117)]
            get;
        }

        /// <summary>
        /// Takes an ISO language code and returns a description string, both marshalled as BSTRs.
        /// </summary>
        [DispId(118)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string DescriptionByLanguage([In] [MarshalAs(UnmanagedType.BStr)] string isoLanguage);

        ISculiVariableProvider Provider
        {
            [DispId(120)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        [DispId(130)]
        void Update();
    }

    [ComImport]
    [TypeIdentifier()]
    [Guid("40B70A72-4F2F-429B-8F62-677ACED67265")]
    public interface ISculiVariableSingle
    {
        TVariableValueType ValueType
        {
            [DispId(150)]
            get;
        }

        /// <summary>
        /// DefaultValue, RangeMin, RangeMax and Value are marshalled as VARIANT
        /// (UnmanagedType.Struct), so the boxed .NET type a caller gets depends on the variant type
        /// the provider supplies.
        /// </summary>
        object DefaultValue
        {
            [DispId(151)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
        }

        object RangeMin
        {
            [DispId(152)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
        }

        object RangeMax
        {
            [DispId(153)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
        }

        string PhysicalUnit
        {
            [DispId(154)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        string DefaultFormat
        {
            [DispId(155)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        TVariableValueType DataType
        {
            [DispId(156)]
            get;
        }

        /// <summary>
        /// Getter and setter share DispId 201, and the setter's argument is marshalled as a VARIANT
        /// as well.
        /// </summary>
        object Value
        {
            [DispId(201)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [param: In]
            [DispId(201)]
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }
    }


    /// <summary>
    /// evcUnknown, evcInitialized and evcRetain take 0, 1 and 2 implicitly; the rest are set
    /// explicitly to 4, 8, 16, 32 and 64, so every member from evcInitialized on is a distinct
    /// power of two.
    /// </summary>
    [TypeIdentifier("b53c2245-9fef-43b5-9c86-e9b27c618c53", "Welvalia.Sculi.TSculiVariableCategory")]
    [Guid("0E0505BD-C164-45E8-A9C4-3B0CAA8BD950")]
    public enum TSculiVariableCategory
    {
        evcUnknown,
        evcInitialized,
        evcRetain,
        evcPersistent = 4,
        evcInput = 8,
        evcOutput = 16,
        evcDynamic = 32,
        evcNamespace = 64
    }

    /// <summary>
    /// Starts at 1, so vsValidating through vsVolatile are 2 to 5, and the default value 0 matches
    /// no named member.
    /// </summary>
    [TypeIdentifier("b53c2245-9fef-43b5-9c86-e9b27c618c53", "Welvalia.Sculi.TSculiVariableState")]
    [Guid("085D56B6-976C-442A-84F9-B3C7C0DCBB12")]
    public enum TSculiVariableState
    {
        vsInvalid = 1,
        vsValidating,
        vsValid,
        vsExisting,
        vsVolatile
    }

    /// <summary>
    /// Also starts at 1 (evsPublic 1, evsProtected 2, evsPrivate 3), so 0 matches no member.
    /// </summary>
    [TypeIdentifier("b53c2245-9fef-43b5-9c86-e9b27c618c53", "Welvalia.Sculi.TSculiVariableVisibility")]
    [Guid("22CC54D5-1BF5-40C1-A855-5AAA9DC95F31")]
    public enum TSculiVariableVisibility
    {
        evsPublic = 1,
        evsProtected,
        evsPrivate
    }
}
