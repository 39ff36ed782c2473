/*
 * Declares the COM collection of hardware modules: a count and an indexer for walking them, a
 * refresh call, and a lookup that takes CAN line, serial number and module type together. Modules
 * are returned as ISculiHardwareModule interface pointers.
 */
namespace Welvalia.Sculi {
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("B6D43B35-E333-4CE2-AB8D-359C144C13C8")]
    [System.Runtime.InteropServices.TypeLibType((short)4160)]
    public interface ISculiHardwareModuleProvider {
        [System.Runtime.InteropServices.DispId(101)]
        int ModuleCount {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(101)]
            get;
        }

        /// <summary>
        /// IndexerName exposes this indexer as a member named Module to reflection and other .NET
        /// languages. C# callers write provider[i].
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Module")]
        [System.Runtime.InteropServices.DispId(102)]
        ISculiHardwareModule this[[System.Runtime.InteropServices.In] int Index] {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(102)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// ModuleCount and the indexer are read from the native object on each access. A count
        /// taken before RefreshModules therefore need not match the list afterwards, so read
        /// ModuleCount again after refreshing and before indexing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(103)]
        void RefreshModules();

        /// <summary>
        /// The three criteria travel in one call, with ModuleType as a BSTR. The match is made
        /// natively and comes back as a module interface.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(104)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        ISculiHardwareModule FindModule([System.Runtime.InteropServices.In] int CANLine, [System.Runtime.InteropServices.In] int SerialNumber, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string ModuleType);
    }

}
