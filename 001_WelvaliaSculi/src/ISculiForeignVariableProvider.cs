/*
 * Declares a COM collection of foreign variables. Callers add each one as an ISculiVariable
 * interface pointer, remove one by index or remove them all. Every call reaches the native object
 * through the runtime callable wrapper.
 */
namespace Welvalia.Sculi {
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("50EEF0D1-39EC-40CD-9E41-F3E42BEBF8E4")]
    [System.Runtime.InteropServices.TypeLibType((short)4160)]
    public interface ISculiForeignVariableProvider {
        /// <summary>
        /// Adding returns an int. RemoveForeignVariable takes an int Index and hands the removed
        /// ISculiVariable back, so the caller gets its object again on removal.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(101)]
        int AddForeignVariable([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] ISculiVariable Variable);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(102)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        ISculiVariable RemoveForeignVariable([System.Runtime.InteropServices.In] int Index);

        /// <summary>
        /// RemoveAllForeignVariables takes nothing and returns nothing, so success shows only as
        /// the absence of an exception.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(103)]
        void RemoveAllForeignVariables();
    }
}
