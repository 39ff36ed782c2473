/*
 * Sets the PIN of a certificate's RSA private key so the key can be used without prompting.
 * SetPrivateKeyPin opens a handle to the key container that holds the certificate's key, sets the
 * PIN on that handle, then attaches the handle to the certificate. Each native call goes through
 * Execute, which turns a false return into an exception. The PIN exists in plain form only in
 * unmanaged memory, and that memory is zeroed and freed on every path.
 */
namespace Welvalia.Pams.License.Client.NativeHelpers
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;
    using System.Security;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using JetBrains.Annotations;

    /// <summary>
    /// Provides a service for setting the pin in the crypto provider.
    /// </summary>
    [UsedImplicitly]
    [PublicAPI]
    public class CertificatePinSetterService : ICertificatePinSetterService
    {
        /// <summary>
        /// Sets the private key pin based on the certificate.
        /// </summary>
        public void SetPrivateKeyPin(X509Certificate2 certificate, SecureString pin)
        {
            // The cast throws InvalidCastException if the private key is not a CryptoAPI RSA
            // provider key.
            var key = (RSACryptoServiceProvider)certificate.PrivateKey;

            var providerHandle = IntPtr.Zero;
            // This allocates before the try block, so there is nothing to free if the conversion
            // itself throws.
            var pinPointer = Marshal.SecureStringToCoTaskMemAnsi(pin);
            try
            {
                // Silent stops the provider from showing UI; if it would need to prompt, the call
                // fails. The container and provider values come from the key, so the PIN applies
                // to that same key.
                SafeNativeMethods.Execute(() => SafeNativeMethods.CryptAcquireContext(ref providerHandle, key.CspKeyContainerInfo.KeyContainerName, key.CspKeyContainerInfo.ProviderName, key.CspKeyContainerInfo.ProviderType, SafeNativeMethods.CryptContextFlags.Silent));
                SafeNativeMethods.Execute(() => SafeNativeMethods.CryptSetProvParam(providerHandle, SafeNativeMethods.CryptParameter.KeyExchangePin, pinPointer, 0));
                // This step must come after the PIN is set, so that later use of the certificate's
                // key runs through a handle that already holds it. With flags 0, the certificate
                // context takes over the handle instead of it being released here.
                SafeNativeMethods.Execute(() => SafeNativeMethods.CertSetCertificateContextProperty(certificate.Handle, SafeNativeMethods.CertificateProperty.CryptoProviderHandle, 0, providerHandle));
            }
            finally
            {
                Marshal.ZeroFreeCoTaskMemAnsi(pinPointer);
            }
        }

        internal static class SafeNativeMethods
        {
            [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1602:Enumeration items should be documented", Justification = "We don't realy need to document all enum.")]
            internal enum CryptContextFlags
            {
                None = 0 << 0,

                Silent = 1 << 6
            }

            [DllImport("advapi32.dll", EntryPoint = "CryptAcquireContext", CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern bool CryptAcquireContext(
                ref IntPtr hProv,
                string containerName,
                string providerName,
                int providerType,
                CryptContextFlags flags);

            [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1602:Enumeration items should be documented", Justification = "We don't realy need to document all enum.")]
            internal enum CryptParameter
            {
                None = 0 << 0,

                KeyExchangePin = 1 << 5
            }

            [DllImport("advapi32.dll", EntryPoint = "CryptSetProvParam", CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern bool CryptSetProvParam(
                IntPtr hProv,
                CryptParameter dwParam,
                IntPtr pbData,
                uint dwFlags);

            [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1602:Enumeration items should be documented", Justification = "We don't realy need to document all enum.")]
            internal enum CertificateProperty
            {
                None = 0 << 0,
                /// <summary>
                /// The enum values are passed straight to the native calls, for example 1 &lt;&lt;
                /// 6 = 0x40 and 1 &lt;&lt; 5 = 32.
                /// </summary>
                CryptoProviderHandle = 1 << 0
            }

            [DllImport("CRYPT32.DLL", SetLastError = true, CharSet = CharSet.Unicode)]
            internal static extern bool CertSetCertificateContextProperty(
                IntPtr pCertContext,
                CertificateProperty propertyId, 
                uint dwFlags, 
                IntPtr pvData);

            /// <summary>
            /// Because every import sets SetLastError, GetLastWin32Error reads the code saved right
            /// after the failed call. For example, a false return from CryptSetProvParam throws a
            /// Win32Exception that carries that call's error.
            /// </summary>
            [SuppressMessage("Microsoft.Interoperability", "CA1404: Call GetLastError immediately after P/Invoke", Justification = "We don't realy need to change this for the moment")]
            public static void Execute(Func<bool> action)
            {
                if (!action.Invoke())
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }
            }
        }
    }
}
