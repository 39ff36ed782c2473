/*
 * Declares a COM record of text tied to a language. It carries the text itself, a descriptive
 * string and a HasDescriptive flag, all read-only and each read through its own native call.
 */
namespace Welvalia.Sculi {
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("EBBB7A97-5211-432A-9490-E8D0504E9644")]
    [System.Runtime.InteropServices.TypeLibType((short)4160)]
    public interface ISculiLocaleText {
        [System.Runtime.InteropServices.DispId(101)]
        string Language {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(101)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Descriptive is a BSTR read like the others. Check HasDescriptive first to know whether
        /// it is meant to be used.
        /// </summary>
        [System.Runtime.InteropServices.DispId(102)]
        string Descriptive {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(102)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Text is fetched afresh on every read, so read it into a local when it is used several
        /// times.
        /// </summary>
        [System.Runtime.InteropServices.DispId(103)]
        string Text {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(103)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// HasDescriptive is marshalled as a VARIANT_BOOL. Checking it and then reading Descriptive
        /// costs two native calls.
        /// </summary>
        [System.Runtime.InteropServices.DispId(104)]
        bool HasDescriptive {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(104)]
            get;
        }
    }

}
