/*
 * Declares a COM record with three read-only strings, Name, Definition and Description. Each is
 * returned as a BSTR that the runtime turns into a managed string and frees.
 */
namespace Welvalia.Sculi {
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("458416A1-5F2F-497D-83FF-95F7BB929103")]
    [System.Runtime.InteropServices.TypeLibType((short)4160)]
    public interface ISculiLiuidDefinition {
        /// <summary>
        /// Every property read is its own native call producing a new string. Read into a local
        /// when the same value is needed several times.
        /// </summary>
        [System.Runtime.InteropServices.DispId(101)]
        string Name {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(101)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Definition carries no setter, so this interface gives no way to change a definition.
        /// </summary>
        [System.Runtime.InteropServices.DispId(102)]
        string Definition {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(102)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }

        [System.Runtime.InteropServices.DispId(103)]
        string Description {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(103)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
    }
}
