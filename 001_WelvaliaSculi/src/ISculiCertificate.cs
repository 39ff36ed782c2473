/*
 * Declares a COM dual interface for a certificate object. Its properties describe the certificate,
 * and its methods sign, verify, encrypt, decrypt, check the chain and revocation, and export.
 * Every member is marked InternalCall with a runtime code type, so none has a managed body and
 * each call goes to the COM object behind the reference. Strings cross the boundary as BSTRs,
 * dates as VARIANTs, and stream arguments as raw IUnknown pointers that the caller supplies.
 */
namespace Welvalia.Sculi
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// ComImport with FDual means a caller can bind through the vtable, whose slot order follows
    /// the member order below, or late through IDispatch by the DispId values. Reordering members
    /// breaks the first path, and changing a DispId breaks the second.
    /// </summary>
    [Guid("A601397B-F476-43BB-98FA-DD6BC5348257"), TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual)]
    [ComImport]
    public interface ISculiCertificate
    {
        /// <summary>
        /// The property-level and getter-level DispId attributes carry the same number: 100 and
        /// 100, 101 and 0x65, 102 and 0x66. If one is changed without the other, the two
        /// declarations disagree on the dispatch id.
        /// </summary>
        [DispId(100)]
        string Subject { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.BStr)] [DispId(100)] get; }
        [DispId(101)]
        uint ThumbPrintAlgorithm { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x65)] get; }
        [DispId(102)]
        string ThumbPrint { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x66)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(0x67)]
        string Version { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x67)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(0x68)]
        uint SignatureAlgorithm { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x68)] get; }
        [DispId(0x69)]
        string Issuer { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x69)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        /// <summary>
        /// ValidFrom and ValidTo are marshalled as VARIANTs (UnmanagedType.Struct). The managed
        /// type of the returned object therefore depends on the variant type the COM side fills in.
        /// </summary>
        [DispId(0x6a)]
        object ValidFrom { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Struct)] [DispId(0x6a)] get; }
        [DispId(0x6b)]
        object ValidTo { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Struct)] [DispId(0x6b)] get; }
        /// <summary>
        /// PublicKey and AsBuffer come back as raw IUnknown references, not typed interfaces. A
        /// caller casts them to the interface it expects, and that cast goes through
        /// QueryInterface.
        /// </summary>
        [DispId(0x6c)]
        object PublicKey { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x6c)] [return: MarshalAs(UnmanagedType.IUnknown)] get; }
        [DispId(150)]
        object AsBuffer { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(150)] [return: MarshalAs(UnmanagedType.IUnknown)] get; }
        [DispId(160)]
        string CardName { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.BStr)] [DispId(160)] get; }
        [DispId(0xa1)]
        string SubjectFriendlyName { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0xa1)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(0xa2)]
        string SerialNumber { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.BStr)] [DispId(0xa2)] get; }
        /// <summary>
        /// Sign takes its input as an IUnknown and returns its result as a BSTR string. Its DispId
        /// 200 starts the operations block, which runs through 0xcd (205).
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(200)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string Sign([MarshalAs(UnmanagedType.IUnknown), In] object InIStream);
        /// <summary>
        /// The result is a VARIANT_BOOL: the COM side reports true as -1 and false as 0, and the
        /// marshaller maps that to a managed bool. Signature is passed by reference as a BSTR.
        /// </summary>
        [return: MarshalAs(UnmanagedType.VariantBool)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0xc9)]
        bool ValidateSignature([In, MarshalAs(UnmanagedType.BStr)] ref string Signature, [In, MarshalAs(UnmanagedType.IUnknown)] object InIStream);
        /// <summary>
        /// XMLSign and XMLValidateSignature take the XPath string by reference. XMLSign also marks
        /// OutIStream as In, Out by ref, so the object the caller passes in may be replaced by the
        /// one the callee sets before returning.
        /// </summary>
        [DispId(0xca)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        string XMLSign([In, MarshalAs(UnmanagedType.IUnknown)] object InIStream, [MarshalAs(UnmanagedType.BStr), In] ref string xPath, [MarshalAs(UnmanagedType.IUnknown), In, Out] ref object OutIStream);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0xcb)]
        [return: MarshalAs(UnmanagedType.VariantBool)]
        bool XMLValidateSignature([MarshalAs(UnmanagedType.IUnknown), In] object InIStream, [In, MarshalAs(UnmanagedType.BStr)] ref string xPath);
        /// <summary>
        /// Decrypt and Encrypt have the same shape: an input object in, OutIStream in and out by
        /// reference, and a VARIANT_BOOL result.
        /// </summary>
        [DispId(0xcc)]
        [return: MarshalAs(UnmanagedType.VariantBool)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool Decrypt([MarshalAs(UnmanagedType.IUnknown), In] object InIStream, [MarshalAs(UnmanagedType.IUnknown), In, Out] ref object OutIStream);
        [DispId(0xcd)]
        [return: MarshalAs(UnmanagedType.VariantBool)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool Encrypt([MarshalAs(UnmanagedType.IUnknown), In] object InIStream, [In, Out, MarshalAs(UnmanagedType.IUnknown)] ref object OutIStream);
        /// <summary>
        /// ValidateCertificateChain (210) and IsRevokated (0xd3, which is 211) take no arguments
        /// and answer with a VARIANT_BOOL.
        /// </summary>
        [DispId(210)]
        [return: MarshalAs(UnmanagedType.VariantBool)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool ValidateCertificateChain();
        [return: MarshalAs(UnmanagedType.VariantBool)]
        [DispId(0xd3)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool IsRevokated();
        /// <summary>
        /// ExportTo has no return value. The format goes in as a ref uint, and any output comes
        /// back through the In, Out OutIStream reference.
        /// </summary>
        [DispId(300)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ExportTo([In] ref uint certificateExportFormat, [In, MarshalAs(UnmanagedType.IUnknown), Out] ref object OutIStream);
    }
}
