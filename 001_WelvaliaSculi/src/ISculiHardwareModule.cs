/*
 * Declares the COM view of one hardware module: a settable module number, read-only type and
 * identification values, three further strings, the CAN line and three status flags. Modules come
 * from ISculiHardwareModuleProvider, by index or by FindModule. The CANLine, SerialNumber and
 * ModuleType properties read here match FindModule's arguments, so values read from one module can
 * locate it again.
 */
namespace Welvalia.Sculi {
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("3BA810AC-486F-4391-B923-924B09EBDDE8")]
    [System.Runtime.InteropServices.TypeLibType((short)4160)]
    public interface ISculiHardwareModule {
        /// <summary>
        /// ModuleNumber is the only property here with a setter. Get and put share DispId 101, and
        /// an assignment is a call into the native object, which can answer with a failing HRESULT
        /// that surfaces as an exception.
        /// </summary>
        [System.Runtime.InteropServices.DispId(101)]
        int ModuleNumber {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(101)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(101)]
            [param: System.Runtime.InteropServices.In]
            set;
        }

        [System.Runtime.InteropServices.DispId(102)]
        string ModuleType {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(102)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// SerialNumber is a signed 32-bit int and has the same type as FindModule's SerialNumber
        /// argument.
        /// </summary>
        [System.Runtime.InteropServices.DispId(103)]
        int SerialNumber {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(103)]
            get;
        }

        /// <summary>
        /// IdentificationNumber and IdentificationIndex are separate read-only ints, each fetched
        /// by its own native call.
        /// </summary>
        [System.Runtime.InteropServices.DispId(104)]
        int IdentificationNumber {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(104)]
            get;
        }

        [System.Runtime.InteropServices.DispId(105)]
        int IdentificationIndex {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(105)]
            get;
        }

        /// <summary>
        /// SWOuter, SWApp and Environment are read-only BSTR strings. Each read is a new call that
        /// yields a new managed string, so read once into a local when the value is used
        /// repeatedly.
        /// </summary>
        [System.Runtime.InteropServices.DispId(106)]
        string SWOuter {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(106)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }

        [System.Runtime.InteropServices.DispId(107)]
        string SWApp {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(107)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }

        [System.Runtime.InteropServices.DispId(108)]
        string Environment {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(108)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// CANLine has the same int type as FindModule's CANLine argument.
        /// </summary>
        [System.Runtime.InteropServices.DispId(121)]
        int CANLine {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(121)]
            get;
        }

        /// <summary>
        /// Used, Defined and TimedOut are independent read-only bools marshalled as VARIANT_BOOL.
        /// Nothing here ties one to another, so read each one rather than infer it from the others.
        /// </summary>
        [System.Runtime.InteropServices.DispId(131)]
        bool Used {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(131)]
            get;
        }

        [System.Runtime.InteropServices.DispId(132)]
        bool Defined {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(132)]
            get;
        }

        [System.Runtime.InteropServices.DispId(133)]
        bool TimedOut {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(133)]
            get;
        }
    }

}
