/*
 * Declares a single COM method, ECULiUiD, that returns a string from the native object as a BSTR.
 */
namespace Welvalia.Sculi {
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("DE92E747-8AED-4FC5-842A-83034EAE12E0")]
    [System.Runtime.InteropServices.TypeLibType((short)4160)]
    public interface ISculiLiuidECUReader {
        /// <summary>
        /// Takes no arguments. A failing HRESULT surfaces as a COMException because the signature
        /// does not use PreserveSig.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(101)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string ECULiUiD();
    }

}
