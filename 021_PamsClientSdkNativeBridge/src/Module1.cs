/*
 * Exposes the PAMS licence client to native callers as flat entry points that take raw UTF-16
 * pointers, turn them into managed strings or URIs, and forward to the static
 * PamsClientSdkNativeBridge class. CreatePamsSdkWrapper writes an integer handle that the other
 * calls take as their first argument until it is passed to ReleasePamsSdkWrapper. Results go back
 * through pointer out-parameters. Every entry point except ResetRights catches exceptions and
 * returns 0 on success or a code from GetHRForException on failure. ProcessCertificateCallback has
 * the shape of a TLS server certificate validation callback.
 */
using System;
using System.Net.Security;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using Welvalia.Pams.License.Client.AuthenticationServices;
using Welvalia.Pams.License.Client.Exceptions;
using Welvalia.Pams.License.Exceptions;
using PamsClientSdkNativeBridge;

internal class Module1
{
    /// <summary>The application whose licences the SCULi checks read.</summary>
    internal static readonly char[] LicenseApplicationName = "SCULi".ToCharArray();

    /// <summary>The application identity the PME1 licence files are downloaded for: every PME1 ID.</summary>
    internal static readonly char[] AccountingLiuip = "PME1.ID:*:*:*:*:*:*:*:*:*:*".ToCharArray();

    /// <summary>
    /// Codes that are zero or already negative as int pass through unchanged. Positive Win32 codes
    /// keep their low 16 bits and gain the 0x8007 prefix: for example, 5 becomes 0x80070005, which
    /// reads back as -2147024891.
    /// </summary>
    internal static int HRESULT_FROM_WIN32(uint x)
    {
        uint num;
        if ((int) x <= 0)
        {
            num = x;
        }
        else
        {
            num = (x & ushort.MaxValue) | 0x80070000;
        }
        return (int) num;
    }

    /// <summary>
    /// Maps licence client exceptions to the integer status returned to native callers. The checks
    /// run in order and the first match wins. Anything that matches none of them falls back to
    /// Marshal.GetHRForException.
    /// </summary>
    internal static int GetHRForException(Exception e)
    {
        AuthenticationFailedException ex = e as AuthenticationFailedException;
        if (ex != null)
        {
            // Only an AuthenticationFailedException's Reason chooses among three codes; any reason
            // other than AccessDenied or AuthenticationFailed yields 31.
            switch (ex.Reason)
            {
                default:
                    return 31;

                case NegativeResultReason.AccessDenied:
                    return 12;

                case NegativeResultReason.AuthenticationFailed:
                    return 13;
            }
        }
        if (e is PAMSBridgeNoTokenPluggedException)
        {
            return 1307;
        }
        if (e is LicenseFileInvalidDataException)
        {
            return -2146889724;
        }
        if (e is LicenseFileNotAuthenticatedException)
        {
            return -2146893818;
        }
        if (e is LicenseFileInvalidIntegrityException)
        {
            return -2146881277;
        }
        if (e is NoMatchingLicenseFileException)
        {
            return -2147024894;
        }
        if (e is CannotReadFileException)
        {
            return -2146233076;
        }
        if (e is CorruptedLicenseFileStorageException)
        {
            return 1358;
        }
        if (e is MappingAlreadyExistingException)
        {
            return -2147024844;
        }
        if (e is UserNotFoundFault)
        {
            return 1317;
        }
        if (e is NoRightsGrantedFault)
        {
            return 5;
        }
        if (e is EndpointNotFoundException)
        {
            return 1232;
        }
        // These are the same exception types as above, arriving wrapped as WCF fault detail, and
        // each gets the same code as its unwrapped form. A fault raised on the service side
        // therefore reads the same to the caller as a local exception.
        if (e is FaultException<LicenseFileInvalidDataException>)
        {
            return -2146889724;
        }
        if (e is FaultException<LicenseFileNotAuthenticatedException>)
        {
            return -2146893818;
        }
        if (e is FaultException<LicenseFileInvalidIntegrityException>)
        {
            return -2146881277;
        }
        if (e is FaultException<NoMatchingLicenseFileException>)
        {
            return -2147024894;
        }
        if (e is FaultException<CannotReadFileException>)
        {
            return -2146233076;
        }
        if (e is FaultException<CorruptedLicenseFileStorageException>)
        {
            return 1358;
        }
        if (e is FaultException<MappingAlreadyExistingException>)
        {
            return -2147024844;
        }
        if (e is FaultException<UserNotFoundFault>)
        {
            return 1317;
        }
        if (e is FaultException<NoRightsGrantedFault>)
        {
            return 5;
        }
        if (e is FaultException<EndpointNotFoundException>)
        {
            return 1232;
        }
        return Marshal.GetHRForException(e);
    }

    /// <summary>
    /// Reads workingDirectory as a null-terminated UTF-16 string. On failure *pBootstrapperHandle
    /// is not written, so the handle is only meaningful when 0 is returned.
    /// </summary>
    internal static unsafe int CreatePamsSdkWrapper(char* workingDirectory, int* pBootstrapperHandle)
    {
        try
        {
            *pBootstrapperHandle = PamsClientSdkNativeBridge.PamsClientSdkNativeBridge.CreatePamsSdkWrapper(new string(workingDirectory));
        }
        catch (Exception e)
        {
            return Module1.GetHRForException(e);
        }
        return 0;
    }

    internal static int ReleasePamsSdkWrapper(int bootstrapperHandle)
    {
        try
        {
            PamsClientSdkNativeBridge.PamsClientSdkNativeBridge.ReleasePamsSdkWrapper(bootstrapperHandle);
        }
        catch (Exception e)
        {
            return Module1.GetHRForException(e);
        }
        return 0;
    }

    internal static unsafe int ImportLicenseFile(int bootstrapperHandle, char* uri)
    {
        try
        {
            // new Uri throws UriFormatException for a malformed or relative string, and that
            // exception is caught below and converted like any other failure.
            PamsClientSdkNativeBridge.PamsClientSdkNativeBridge.ImportLicenseFile(bootstrapperHandle, new Uri(new string(uri)));
        }
        catch (Exception e)
        {
            return Module1.GetHRForException(e);
        }
        return 0;
    }

    internal static unsafe int ImportPMELicenseFile(int bootstrapperHandle, char* uri)
    {
        try
        {
            PamsClientSdkNativeBridge.PamsClientSdkNativeBridge.ImportPMELicenseFile(bootstrapperHandle, new Uri(new string(uri)));
        }
        catch (Exception e)
        {
            return Module1.GetHRForException(e);
        }
        return 0;
    }

    internal static unsafe int DownloadAndSaveToDiskPME1LicenseFile(int bootstrapperHandle, char* PMELicensePath, char* sHashString)
    {
        try
        {
            // Both paths are passed as plain strings, not URIs, so no format check happens before
            // the bridge call.
            PamsClientSdkNativeBridge.PamsClientSdkNativeBridge.DownloadAndSaveToDiskPME1LicenseFile(bootstrapperHandle, new string(PMELicensePath), new string(sHashString));
        }
        catch (Exception e)
        {
            return Module1.GetHRForException(e);
        }
        return 0;
    }

    internal static unsafe int GetCertificatesInfoAsTSV(int bootstrapperHandle, char** tsv)
    {
        try
        {
            IntPtr temp;
            string text = PamsClientSdkNativeBridge.PamsClientSdkNativeBridge.GetCertificatesInfoAsTSV(bootstrapperHandle);
            // StringToBSTR allocates unmanaged memory that the native caller then owns and must
            // release with SysFreeString. If the bridge call throws, *tsv is not written and
            // nothing is allocated.
            temp = Marshal.StringToBSTR(text);
            *tsv = (char*) temp.ToPointer();
        }
        catch (Exception e)
        {
            return Module1.GetHRForException(e);
        }
        return 0;
    }

    internal static unsafe int SetCurrentIdentity(int bootstrapperHandle, char* certificateInfoAsTsv)
    {
        try
        {
            PamsClientSdkNativeBridge.PamsClientSdkNativeBridge.SetCurrentIdentity(bootstrapperHandle, new string(certificateInfoAsTsv));
        }
        catch (NoMatchingLicenseFileException)
        {
            return -2147024894;
        }
        catch (Exception e)
        {
            return Module1.GetHRForException(e);
        }
        return 0;
    }

    internal static unsafe int VerifyRight(int bootstrapperHandle, char* contextLiuid, char* right, int* lpbGranted)
    {
        // The managed bool becomes 1 or 0 for the native int out-parameter, and it is written only
        // when VerifyRight returns without throwing.
        try
        {
            *lpbGranted = PamsClientSdkNativeBridge.PamsClientSdkNativeBridge.VerifyRight(bootstrapperHandle, new string(contextLiuid), new string(right)) ? 1 : 0;
        }
        catch (Exception e)
        {
            return Module1.GetHRForException(e);
        }
        return 0;
    }

    internal static unsafe int VerifyIdentity(int bootstrapperHandle, int* lpbGranted)
    {
        // This follows the same 1-or-0 convention as VerifyRight, and *lpbGranted is left
        // untouched on failure.
        try
        {
            *lpbGranted = PamsClientSdkNativeBridge.PamsClientSdkNativeBridge.VerifyIdentity(bootstrapperHandle) ? 1 : 0;
        }
        catch (Exception e)
        {
            return Module1.GetHRForException(e);
        }
        return 0;
    }

    internal static unsafe int GetLicenseCarrierId(int bootstrapperHandle, int* pCarrierId)
    {
        // *pCarrierId receives the bridge's value unchanged and is written only on success.
        try
        {
            *pCarrierId = PamsClientSdkNativeBridge.PamsClientSdkNativeBridge.GetLicenseCarrierId(bootstrapperHandle);
        }
        catch (Exception e)
        {
            return Module1.GetHRForException(e);
        }
        return 0;
    }

    internal static int ResetRights(int bootstrapperHandle)
    {
        // This call has no try/catch, so an exception from ResetRights is not turned into a return
        // code and propagates to the caller.
        PamsClientSdkNativeBridge.PamsClientSdkNativeBridge.ResetRights(bootstrapperHandle);
        return 0;
    }

    /// <summary>
    /// U1 marshals the bool as a single byte: 1 for true and 0 for false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ProcessCertificateCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
    {
        // The switch matches exact flag values only. None, or a name mismatch on its own, is
        // accepted. A name mismatch combined with chain errors falls through to the chain check
        // below.
        switch (sslPolicyErrors)
        {
            case SslPolicyErrors.None:
            case SslPolicyErrors.RemoteCertificateNameMismatch:
            {
                return true;
            }
        }
        if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateChainErrors) != SslPolicyErrors.None)
        {
            if ((chain != null) && (chain.ChainStatus != null))
            {
                foreach (X509ChainStatus x509ChainStatus in chain.ChainStatus)
                {
                    // UntrustedRoot is tolerated only when the presented certificate is
                    // self-issued (Subject equals Issuer), and any other status besides NoError
                    // rejects. For example, a self-signed server certificate whose only status is
                    // UntrustedRoot is accepted, but the same status on a certificate naming a
                    // different issuer is rejected.
                    bool selfSignedRoot = (certificate.Subject == certificate.Issuer) && (x509ChainStatus.Status == X509ChainStatusFlags.UntrustedRoot);
                    if (!selfSignedRoot && (x509ChainStatus.Status != X509ChainStatusFlags.NoError))
                    {
                        return false;
                    }
                }
            }
            // This is reached when every chain status passed the test above, or when no chain or
            // status array is available at all.
            return true;
        }
        // Any remaining error without chain errors, such as RemoteCertificateNotAvailable, rejects
        // the certificate.
        return false;
    }
}
