/*
 * Wraps the Windows smart card resource manager and CryptoAPI calls made through PInvoke in one
 * service. The handle in smartcardScopeContext is established on construction and released on
 * Dispose. Initialize re-establishes it when GetReadersNames finds it zero or gets an unhandled
 * code from the first listing call. Reader listing, reader state and card-name lookups all use
 * that handle and return empty results while it is zero. Provider contexts for a reader or
 * container come from CryptAcquireContext. Callers release those from GetSmartcardContext through
 * ReleaseSmartcardContext, while GetContainerCertificate releases its own. Release failures are
 * only traced.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Welvalia.Aspects;
using SystemInterface.Security.Certificate;
using SystemWrapper.IO;
using SystemWrapper.Security.Certificate;
using Welvalia.Cryptography.Authentication.Smartcards.Exceptions;

namespace Welvalia.Cryptography.Authentication.Smartcards
{
    /// <inheritdoc cref="ISmartcardInvokerService" />
    [DisposeCheckAspect]
    public sealed class SmartcardInvokerService : ISmartcardInvokerService, IDisposable
    {
        /// <summary>
        /// Resource-manager handle shared by the lookup methods; zero means no context, for example
        /// when the smart card service is missing or stopped, and those methods then return empty
        /// values.
        /// </summary>
        [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1305:FieldNamesMustNotUseHungarianNotation", Justification = "c++ notation.")]
        private IntPtr smartcardScopeContext;

        public SmartcardInvokerService()
        {
            // Establishes the context at once; any failure code other than a missing or stopped
            // service is passed to SCardExecutionErrorService.Verify.
            Initialize();
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        ///     Gets the algorithms.
        /// </summary>
        /// <returns>The algorithms.</returns>
        public IEnumerable<SmartcardAlgorithm> GetAlgorithms(IntPtr smartcardContext)
        {
            // Buffer length handed to CryptGetProvParam for each algorithm record.
            uint dwParam = 256;
            // CRYPT_FIRST starts the enumeration on the first call; it is then cleared to 0 so
            // later calls continue from the previous item.
            uint dwFlags = PInvoke.CRYPT_FIRST;
            var data = new PInvoke.PROV_ENUMALGS_EX();
            var result = new List<SmartcardAlgorithm>();
            // The loop ends on the first false return, whether the list is exhausted or the call
            // failed, so a failure simply yields a shorter list.
            while (PInvoke.CryptGetProvParam(smartcardContext, PInvoke.PP_ENUMALGS_EX, ref data, ref dwParam, dwFlags))
            {
                dwFlags = 0;

                result.Add(new SmartcardAlgorithm { ShortName = data.szName, LongName = data.szLongName });
            }

            return result;
        }

        /// <inheritdoc />
        public IX509Certificate GetContainerCertificate(string containerName, string providerName)
        {
            // Stays zero unless acquisition succeeds; a failed acquisition is turned into
            // SCardAcquireContextException by the factory passed to Verify.
            var ctx = IntPtr.Zero;

            SCardExecutionErrorService.Verify<SCardAcquireContextException>(
                PInvoke.CryptAcquireContext(
                    ref ctx,
                    containerName,
                    providerName,
                    1,
                    0xF0000000u), // verify everything, no keypair generation should be required,
                string.Format("Could not acquire Context for container \"{0}\" and provider \"{1}\"", containerName, providerName),
                message => new SCardAcquireContextException(message));

            try
            {
                var privateKeyPointer = GetPrivateKeyPointer(ctx);
                // Null means either the container has neither a key exchange nor a signature key,
                // or the found key carries no certificate.
                return privateKeyPointer != IntPtr.Zero ? GetCertificateFromPrivateKey(privateKeyPointer) : null;
            }
            finally
            {
                // Releasing in finally frees the context on both return and exception; release
                // failures are only traced, so they never hide the certificate or an exception
                // from the try block.
                try
                {
                    SCardExecutionErrorService.Verify(PInvoke.CryptReleaseContext(ctx, 0), "CryptReleaseContext GetContainerCertificate");
                }
                catch (SCardException e)
                {
                    Trace.WriteLine(string.Format("Could not release Context for container \"{0}\" and provider \"{1}\" : {2}", containerName, providerName, e.Message));
                }
            }
        }

        public IEnumerable<string> GetContainers(IntPtr smartcardContext)
        {
            // Required length in, written length out.
            uint cbData = 256;
            uint dwFlags = PInvoke.CRYPT_FIRST;
            var containerNameBuffer = new StringBuilder(256);
            var result = new List<string>();

            while (PInvoke.CryptGetProvParam(smartcardContext, PInvoke.PP_ENUMCONTAINERS, containerNameBuffer, ref cbData, dwFlags))
            {
                dwFlags = 0;
                // Reset because each call overwrites cbData with the length of the name just
                // written; without it, a shorter name would cap the buffer for later containers.
                cbData = 256;

                // ToString takes a fresh string each pass, so reusing the StringBuilder does not
                // alter entries already added.
                var container = containerNameBuffer.ToString();
                result.Add(container);
            }

            return result;
        }

        /// <summary>
        ///     Reads current smartcard scope context.
        /// </summary>
        /// <returns>Current smartcard scope context</returns>
        public IntPtr GetCurrentSmartcardScopeContext()
        {
            return smartcardScopeContext;
        }

        /// <inheritdoc cref="ISmartcardInvokerService.GetReadersNames" />
        public string GetReadersNames()
        {
            // Retries context setup once; if the service is still unavailable the handle stays
            // zero and the reader list is empty.
            if (smartcardScopeContext == IntPtr.Zero)
            {
                Initialize();
                if (smartcardScopeContext == IntPtr.Zero)
                {
                    return string.Empty;
                }
            }

            // With a null buffer, the first SCardListReaders call only writes the required length
            // into bufferSize.
            var bufferSize = -1;

            var rc = PInvoke.SCardListReaders(smartcardScopeContext, IntPtr.Zero, null, ref bufferSize);
            // Only the low 20 bits are compared, e.g. 0x8010002E & 0xFFFFF gives 0x2E, which is
            // 46.
            switch (rc & 0xFFFFF)
            {
                case 0: // success
                    {
                        var rgBuffer = new byte[bufferSize];
                        rc = PInvoke.SCardListReaders(smartcardScopeContext, IntPtr.Zero, rgBuffer, ref bufferSize);
                        {
                            switch (rc & 0xFFFFF)
                            {
                                case 23: // reader unavailable
                                case 46: // no readers available
                                    break;
                                case 0: // success
                                    // The buffer is returned unsplit, so its NUL separators and
                                    // terminators stay in the string.
                                    return Encoding.ASCII.GetString(rgBuffer);
                                default:
                                    // Any other code goes to Verify; if Verify returns, the method
                                    // falls through to an empty string.
                                    SCardExecutionErrorService.Verify(rc, "Could not fill Readers buffer");
                                    break;
                            }
                        }

                        return string.Empty;
                    }

                case 23: // reader unavailable
                case 46: // no readers available
                    return string.Empty;
            }

            // Any other first-call code re-establishes the context, so the next call runs on a
            // fresh handle.
            Initialize();
            return string.Empty;
        }

        public PInvoke.SCARD_READERSTATE GetReaderState(string readerName)
        {
            if (smartcardScopeContext == IntPtr.Zero)
            {
                return new PInvoke.SCARD_READERSTATE();
            }

            // Passing SCARD_STATE_UNAWARE with a zero timeout makes SCardGetStatusChange report
            // the reader's present state immediately instead of waiting for a change.
            var readerStates = new[]
            {
            new PInvoke.SCARD_READERSTATE
            {
                dwCurrentState = PInvoke.SCARD_STATE_UNAWARE,
                szReader = readerName,
                pvUserData = PInvoke.SCARD_STATE_UNAWARE
            }
            };

            SCardExecutionErrorService.Verify(
                PInvoke.SCardGetStatusChange(smartcardScopeContext, 0, readerStates, readerStates.Length),
                "Could not get Smartcard status Change");

            // Exactly one state was passed in, so Single returns it with the event state and ATR
            // filled in.
            return readerStates.Single();
        }

        /// <inheritdoc />
        public IntPtr GetSmartcardContext(string readerName, string providerName)
        {
            var ctx = IntPtr.Zero;
            // Wraps the reader name as a device path, e.g. "Reader A" becomes \\.\Reader A\, so
            // the provider opens the card in that reader instead of a named container.
            var readerConcatenation = string.Format(@"\\.\{0}\", readerName);

            SCardExecutionErrorService.Verify<SCardAcquireContextException>(
                PInvoke.CryptAcquireContext(
                    ref ctx,
                    readerConcatenation,
                    providerName,
                    1u, // PROV_RSA_FULL
                    0xF0000000u), // verify everything, no keypair generation should be required,
                string.Format("Could not acquire context for container \"{0}\" and provider \"{1}\"", readerConcatenation, providerName),
                message => new SCardAcquireContextException(message));
            // The caller owns this context and releases it with ReleaseSmartcardContext.
            return ctx;
        }

        /// <inheritdoc cref="ISmartcardInvokerService.GetSmartcardCryptographicProviderNames" />
        public byte[] GetSmartcardCryptographicProviderNames(byte[] cardName)
        {
            if (smartcardScopeContext == IntPtr.Zero)
            {
                return Array.Empty<byte>();
            }

            // The first call with a null buffer writes the needed length into size, and the second
            // fills a buffer of that length; e.g. a size of 10 returns 9 bytes.
            var size = -1;

            SCardExecutionErrorService.Verify(
                PInvoke.SCardGetCardTypeProviderName(smartcardScopeContext, cardName, 2u, null, ref size),
                "Could not get list Cards size while retrieving cards name");

            // The buffer holds the full reported size; the terminating NUL is left out of the
            // returned name.
            var result = new byte[size];
            SCardExecutionErrorService.Verify(
                PInvoke.SCardGetCardTypeProviderName(smartcardScopeContext, cardName, 2u, result, ref size),
                "Could not get list Cards while retrieving cards name");

            return result.Take(result.Length - 1).ToArray();
        }

        /// <summary>
        ///     Gets name of smartcard using <paramref name="rgbAtr" /> identifier.
        /// </summary>
        /// <param name="rgbAtr">Smartcard id.</param>
        /// <returns>Name of provided smartcard.</returns>
        public byte[] GetSmartCardName(byte[] rgbAtr)
        {
            if (smartcardScopeContext == IntPtr.Zero)
            {
                return Array.Empty<byte>();
            }

            // Same two-call sizing as the provider-name lookup, but here the trailing NULs are
            // kept; SmartcardReader strips them after decoding.
            var size = -1;

            SCardExecutionErrorService.Verify(
                PInvoke.SCardListCards(smartcardScopeContext, rgbAtr, IntPtr.Zero, 0, null, ref size),
                "Could not get list Cards size while retrieving cards name");

            var result = new byte[size];
            SCardExecutionErrorService.Verify(
                PInvoke.SCardListCards(smartcardScopeContext, rgbAtr, IntPtr.Zero, 0, result, ref size),
                "Could not get list Cards while retrieving cards name");

            return result;
        }

        /// <inheritdoc />
        public void ReleaseSmartcardContext(IntPtr context)
        {
            try
            {
                // Failures are only traced, so releasing never throws an SCardException to the
                // caller.
                SCardExecutionErrorService.Verify(PInvoke.CryptReleaseContext(context, 0), "ReleaseSmartcardContext");
            }
            catch (SCardException e)
            {
                Trace.WriteLine(string.Format("Could not release Smartcard Context : " + e.Message));
            }
        }

        private static IntPtr GetPrivateKeySignaturePointer(IntPtr keyProvider)
        {
            var privateKeyPointer = IntPtr.Zero;
            // The return value is not checked: on failure the pointer stays zero, which
            // GetPrivateKeyPointer reads as "no such key".
            PInvoke.CryptGetUserKey(keyProvider, PInvoke.AT_SIGNATURE, ref privateKeyPointer);
            return privateKeyPointer;
        }

        private void Dispose(bool disposing)
        {
            // A zero handle means there is no context to release.
            if (smartcardScopeContext == IntPtr.Zero)
            {
                return;
            }

            try
            {
                SCardExecutionErrorService.Verify(
                    PInvoke.SCardReleaseContext(smartcardScopeContext),
                    "Could not release smart card context"
                    );
            }
            catch (SCardException e)
            {
                Trace.WriteLine(string.Format("Could not release smartcard scope Context : " + e.Message));
            }
        }

        private IX509Certificate GetCertificateFromPrivateKey(IntPtr privateKeyPointer)
        {
            const uint X509_CERT = 0x1a;
            // Replaced by the required length when the null-buffer size query succeeds.
            var certificateBufferSize = uint.MaxValue;

            if (!PInvoke.CryptGetKeyParam(privateKeyPointer, X509_CERT, null, ref certificateBufferSize, 0))
            {
                var lastError = Marshal.GetLastWin32Error();
                // Code 44 after masking means the key has no certificate, so the method returns
                // null instead of raising an error.
                if ((lastError & 0xFFFFF) == 44) // no certificate present
                {
                    return null;
                }

                SCardExecutionErrorService.Verify(lastError, "Could not get Certificate buffer size from private key pointer");
            }

            var bufferCertificate = new byte[certificateBufferSize];
            SCardExecutionErrorService.Verify(
                PInvoke.CryptGetKeyParam(privateKeyPointer, X509_CERT, bufferCertificate, ref certificateBufferSize, 0),
                                 "Could not get Certificate buffer from private key pointer");

            // The DER bytes read from the key are parsed into a certificate by the wrapper
            // factory.
            return new X509CertificateFactoryWrap(new FileWrap(), new PathWrap()).Create(bufferCertificate);
        }

        private IntPtr GetPrivateKeyExchangePointer(IntPtr keyProvider)
        {
            var privateKeyPointer = IntPtr.Zero;
            PInvoke.CryptGetUserKey(keyProvider, PInvoke.AT_KEYEXCHANGE, ref privateKeyPointer);
            return privateKeyPointer;
        }

        private IntPtr GetPrivateKeyPointer(IntPtr keyProvider)
        {
            // The key exchange key is tried first, so when a container holds both keys the
            // exchange key's certificate is the one returned.
            var result = GetPrivateKeyExchangePointer(keyProvider); // get the private key exchange value
            if (result == IntPtr.Zero)
            {
                // get the private key signature value and return
                result = GetPrivateKeySignaturePointer(keyProvider);
            }

            return result;
        }

        private void Initialize()
        {
            // Releases any previous handle first, so re-initialising does not leave the old
            // context open.
            if (smartcardScopeContext != IntPtr.Zero)
            {
                try
                {
                    SCardExecutionErrorService.Verify(
                        PInvoke.SCardReleaseContext(smartcardScopeContext),
                        "Could not release smart card context"
                        );
                }
                catch (SCardException e)
                {
                    Trace.WriteLine(string.Format("Could not release smartcard scope Context : " + e.Message));
                }
            }

            // The handle is written straight into the field through the out parameter.
            var rc = (uint)PInvoke.SCardEstablishContext(
                2,
                IntPtr.Zero,
                IntPtr.Zero,
                out smartcardScopeContext);

            // tolerate a missing or stopped smart card service
            if (rc != 0 && (rc & 0xFFFFF) != SCardErrors.SCARD_E_NO_SERVICE && (rc & 0xFFFFF) != SCardErrors.SCARD_E_SERVICE_STOPPED)
            {
                // Other nonzero codes go to Verify, so the constructor and the retry paths can
                // throw here.
                SCardExecutionErrorService.Verify(rc, "Could not establish smart card context.");
            }
        }
    }
}
