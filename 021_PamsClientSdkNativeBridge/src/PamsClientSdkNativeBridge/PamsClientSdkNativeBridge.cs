/*
 * Lets native callers use the licence client through integer handles that map to bootstrappers in
 * a static dictionary. CreatePamsSdkWrapper must be called first, and every other public method
 * looks up its bootstrapper by handle. Smartcard identity certificates reported by a bootstrapper
 * can be listed as tab-separated text. One of them is then picked by serial number plus thumbprint
 * or by hash, and used to load rights, check that a licence is still granted, or download licence
 * files to disk. The handle counter and dictionary are static, so all callers in the process share
 * them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using Welvalia.Cryptography.Authentication.Smartcards;
using Welvalia.Pams.License;
using Welvalia.Pams.License.Client;
using Welvalia.Pams.License.Client.Repositories;

namespace PamsClientSdkNativeBridge
{
    /// <summary>
    /// Thrown when no identity certificate matches the request, or none is available at all.
    /// </summary>
    public class PAMSBridgeNoTokenPluggedException: Exception
    {
        public PAMSBridgeNoTokenPluggedException()
        {
        }
    }

    public class PamsClientSdkNativeBridge
    {
        #region Fields
        /// <summary>
        /// Live handles only: entries are added by CreatePamsSdkWrapper and removed by
        /// ReleasePamsSdkWrapper.
        /// </summary>
        private static readonly Dictionary<int, ILicenseFileClientServiceBootstrapper> m_licenseFileClientServiceBootstrapperDictionary = new Dictionary<int, ILicenseFileClientServiceBootstrapper>();
        /// <summary>
        /// Last handle issued. It is pre-incremented before use, so the first handle is 1, 0 is
        /// never issued, and a released handle is not handed out again.
        /// </summary>
        private static int m_nextAvailableHandle = 0;
#endregion

#region Public methods
        /// <summary>
        /// Creates a bootstrapper storing its licence files in workingDirectory and hands out its handle.
        /// </summary>
        public static int CreatePamsSdkWrapper(string workingDirectory)
        {
            // The application name comes from Module1, and the AuthenticateOnce strategy is fixed
            // for every wrapper.
            var bootStrapper = new LicenseFileClientServiceBootstrapperFactory().Create(new string(Module1.LicenseApplicationName), workingDirectory, Welvalia.Pams.License.Client.NativeHelpers.SupportedAuthenticationStrategies.AuthenticateOnce);
            m_licenseFileClientServiceBootstrapperDictionary.Add(++m_nextAvailableHandle, bootStrapper);
            return m_nextAvailableHandle;
        }

        /// <summary>
        /// Looking the handle up first means an unknown handle throws ArgumentException before
        /// anything is removed or disposed.
        /// </summary>
        public static void ReleasePamsSdkWrapper(int bootstrapperHandle)
        {
            var bootStrapper = RetrieveLicenseFileClientServiceBootstrapper(bootstrapperHandle);
            m_licenseFileClientServiceBootstrapperDictionary.Remove(bootstrapperHandle);
            var disposable = bootStrapper as IDisposable;
            // The bootstrapper is disposed only if it implements IDisposable; otherwise it is
            // simply dropped from the dictionary.
            disposable?.Dispose();
        }

        public static void ImportLicenseFile(int bootstrapperHandle, Uri uri)
        {
            ILicenseFileClientServiceBootstrapper licenseFileClientServiceBootstrapper = RetrieveLicenseFileClientServiceBootstrapper(bootstrapperHandle);
            // Reads the licence file through the disk repository, addressed by the given URI.
            ILicenseFile licenseFile = licenseFileClientServiceBootstrapper.GetLicenseFile<ILicenseFileDiskFileRepository, Uri>(uri);

            licenseFileClientServiceBootstrapper.ImportLicenseFile(licenseFile);
        }

        public static void ImportPMELicenseFile(int bootstrapperHandle, Uri uri)
        {
            ILicenseFileClientServiceBootstrapper licenseFileClientServiceBootstrapper = RetrieveLicenseFileClientServiceBootstrapper(bootstrapperHandle);
            ILicenseFile licenseFile = licenseFileClientServiceBootstrapper.GetLicenseFile<ILicenseFileDiskFileRepository, Uri>(uri);

            // Same disk read as ImportLicenseFile, but the file goes to SaveLicenseFileForMcom
            // instead of being imported.
            licenseFileClientServiceBootstrapper.SaveLicenseFileForMcom(licenseFile);
        }

        /// <summary>
        /// Downloads the PME1 license file, and saves it to disk.
        /// </summary>
        /// <param name="PMELicensePath">Path to PME1 license file on disk.</param>
        public static unsafe void DownloadAndSaveToDiskPME1LicenseFile(int bootstrapperHandle, string PMELicensePath, string sHashString)
        {
            ILicenseFileClientServiceBootstrapper licenseFileClientServiceBootstrapper = RetrieveLicenseFileClientServiceBootstrapper(bootstrapperHandle);


            X509Certificate2 cert = null;

            var availableIdentityCertificates = licenseFileClientServiceBootstrapper.GetAvailableIdentityCertificates();
            SmartcardCertificate smartCertificate = null;
            // A null, empty or "0" hash means "use the first available certificate". Any other
            // value must exactly equal a certificate's hash string.
            if (!String.IsNullOrEmpty(sHashString) && sHashString.CompareTo("0") != 0)
                smartCertificate = FindCertificateWithHashString(availableIdentityCertificates, sHashString);
            else
            {
                // Copied into a list only so the first entry can be indexed. The original sequence
                // is enumerated again by the loop below.
                List<SmartcardCertificate> availIdenCertifL = new List<SmartcardCertificate>(availableIdentityCertificates);
                if (availIdenCertifL.Count > 0)
                    smartCertificate = availIdenCertifL[0];
            }

            // Either path can end with no certificate, for example with no token present or no
            // hash match.
            if (smartCertificate == null)
                throw new PAMSBridgeNoTokenPluggedException();


             // Only certificates whose X509Certificate2.SerialNumber equals this string are used
             // below, so each certificate sharing the serial gets its own download.
             String sSerialNumber = smartCertificate.Certificate.GetSerialNumberString();
             // The same account identity, built from Module1.AccountingLiuip, is paired with every
             // certificate identity below.
             var liuidIdentity = new LiuipIdentity(new string(Module1.AccountingLiuip));

            foreach (var smartcardCertificate in availableIdentityCertificates)
            {
                // The X509Certificate2 wrapper is disposed at the end of each iteration, including
                // when continue skips the rest.
                using (cert = new X509Certificate2((System.Security.Cryptography.X509Certificates.X509Certificate)smartcardCertificate.Certificate.GetCertificate()))
                {
                    if (cert.SerialNumber != sSerialNumber)
                        continue;

                    var identity = new CertificateIdentity
                    {
                        LicenseCarrierCertificate =
                        smartcardCertificate.Certificate.GetRawCertData()
                    };

                    var webServiceIdentifier = new LicenseFileWebServiceIdentifier(identity, liuidIdentity);
                    // ServicePointManager's callback is process-wide, so this server-certificate
                    // check also applies to any later HTTPS request in the process.
                    ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(Module1.ProcessCertificateCallback);
                    // A null result from the web service skips this certificate without raising an
                    // error.
                    var licenseFile = licenseFileClientServiceBootstrapper.GetLicenseFile<ILicenseFileWebServiceRepository, LicenseFileWebServiceIdentifier>(webServiceIdentifier);
                    if (licenseFile == null)
                        continue;
                    // The file is named after the certificate serial, so serial "01A2" is written
                    // as "01A2.xml" under PMELicensePath.
                    licenseFileClientServiceBootstrapper.WriteLicenseFile(licenseFile, PMELicensePath, cert.SerialNumber + ".xml");
                }
            }
        }

        public static String GetCertificatesInfoAsTSV(int bootstrapperHandle)
        {
            var licenseFileClientServiceBootstrapper = RetrieveLicenseFileClientServiceBootstrapper(bootstrapperHandle);
            // Returns one flat tab-separated string, eight fields per certificate; see the helper
            // below.
            return GetCertificatesInfoAsTsvFromBootstrapper(licenseFileClientServiceBootstrapper);
        }

        public static void SetCurrentIdentity(int bootstrapperHandle, String certificateInfoAsTsv)
        {
            X509Certificate2 cert = null;

            var licenseFileClientServiceBootstrapper = RetrieveLicenseFileClientServiceBootstrapper(bootstrapperHandle);
            CertificateIdentity tokenIdentity = null;
            // Expects one eight-field record as produced by GetCertificatesInfoAsTSV: field 2 is
            // the serial and field 5 the hash. With fewer than six fields, indexing throws as soon
            // as one certificate is checked.
            var certificateParts = certificateInfoAsTsv.Split('\t');
            // Get token PSC
            var availableIdentityCertificates = licenseFileClientServiceBootstrapper.GetAvailableIdentityCertificates();

            SmartcardCertificate smartCertificate = null;
            foreach (var smartcardCertificate in availableIdentityCertificates)
            {
                using (cert = new X509Certificate2((System.Security.Cryptography.X509Certificates.X509Certificate)smartcardCertificate.Certificate.GetCertificate()))
                {
                    // The serial must match first; the thumbprint check below tells apart
                    // certificates that share a serial.
                    if (smartcardCertificate.Certificate.GetSerialNumberString() != certificateParts[2])
                        continue;
                    // Thumbprint and GetCertHashString both give the SHA-1 hash as hex, so field 5
                    // from the TSV compares equal; the comparison is case-sensitive.
                    if (!cert.Thumbprint.Equals(certificateParts[5]))
                        continue;

                    smartCertificate = smartcardCertificate;
                    break;
                }
            }

            if (smartCertificate != null)
            {
                tokenIdentity = new CertificateIdentity
                {
                    LicenseCarrierCertificate =
                        smartCertificate.Certificate.GetRawCertData()
                };

                // Loads the rights for this token identity only; null is passed as the second
                // identity.
                licenseFileClientServiceBootstrapper.LoadRightsForIdentities(tokenIdentity, null);

                // Rights stay loaded even when this check fails, because the exception comes after
                // LoadRightsForIdentities.
                if(!isSCULiLicenseStillValid(licenseFileClientServiceBootstrapper))
                {
                    throw new Exception("License data has expired.");
                }
            }
            else
            {
                throw new PAMSBridgeNoTokenPluggedException();
            }

        }
        

        /// <summary>
        /// U1 marshals the bool as a single byte for the native caller.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool VerifyRight(int bootstrapperHandle, string contextLiuid, string right)
        {
            var bootStrapper = RetrieveLicenseFileClientServiceBootstrapper(bootstrapperHandle);
            return bootStrapper.IsRightGranted(contextLiuid, right);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool VerifyIdentity(int bootstrapperHandle)
        {
            ILicenseFileClientServiceBootstrapper licenseFileClientServiceBootstrapper = RetrieveLicenseFileClientServiceBootstrapper(bootstrapperHandle);
            return licenseFileClientServiceBootstrapper.IsIdentityAuthenticated();
        }

        public static int GetLicenseCarrierId(int bootstrapperHandle)
        {
            ILicenseFileClientServiceBootstrapper licenseFileClientServiceBootstrapper = RetrieveLicenseFileClientServiceBootstrapper(bootstrapperHandle);
            // Needs a loaded licence file, which SetCurrentIdentity's LoadRightsForIdentities can
            // supply; FileOwner.Id is read from it directly.
            return licenseFileClientServiceBootstrapper.GetLoadedLicenseFile().FileOwner.Id;
        }

        public static void ResetRights(int bootstrapperHandle)
        {
            ILicenseFileClientServiceBootstrapper licenseFileClientServiceBootstrapper = RetrieveLicenseFileClientServiceBootstrapper(bootstrapperHandle);
            licenseFileClientServiceBootstrapper.ResetRights();
        }
        #endregion
        
        #region Private methods
        /// <summary>
        /// Central handle lookup, used by every public entry point so an unknown handle always
        /// fails the same way.
        /// </summary>
        private static ILicenseFileClientServiceBootstrapper RetrieveLicenseFileClientServiceBootstrapper(int bootstrapperHandle)
        {
            ILicenseFileClientServiceBootstrapper licenseFileClientServiceBootstrapper = null;
            if (!m_licenseFileClientServiceBootstrapperDictionary.TryGetValue(bootstrapperHandle, out licenseFileClientServiceBootstrapper))
            {
                throw new ArgumentException("Unknown handle", nameof(bootstrapperHandle));
            }

            return licenseFileClientServiceBootstrapper;
        }

        private static string GetCertificatesInfoAsTsvFromBootstrapper(ILicenseFileClientServiceBootstrapper bootstrapper)
        {
            X509Certificate2 cert = null;

            var availableIdentityCertificates = bootstrapper.GetAvailableIdentityCertificates();
            var certInfo = new List<string>();

            foreach (var certificate in availableIdentityCertificates)
            {
                using (cert = new X509Certificate2((System.Security.Cryptography.X509Certificates.X509Certificate)certificate.Certificate.GetCertificate()))
                {
                    // The friendly name is preferred. When it is empty, the CN is parsed from the
                    // subject, formatted one part per line.
                    var cn = cert.FriendlyName;

                    if (String.IsNullOrEmpty(cn))
                    {
                        var infos = cert.SubjectName.Format(true).Split(new char[] { '\n', '\r' });
                        foreach (var info in infos)
                        {
                            // The first line starting "CN=" in any case wins, so "CN=Signer"
                            // yields "Signer"; if no line matches, cn stays empty.
                            if (info.StartsWith("CN=", StringComparison.InvariantCultureIgnoreCase))
                            {
                                cn = info.Substring(3);
                                break;
                            }
                        }
                    }

                    var reader = certificate.LinkedSmartcard.SmartcardReader.ReaderName;
                    var hasCn = !String.IsNullOrEmpty(cn) ? (byte)(1) : (byte)(0);
                    // Checked only in debug builds; in release builds an empty CN is still written
                    // to the record.
                    System.Diagnostics.Debug.Assert(hasCn > 0);
                    // Field order is subject, CN, serial, issuer, reader name, hash, effective
                    // date, expiry date. SetCurrentIdentity depends on serial being index 2 and
                    // hash index 5.
                    certInfo.Add(string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}",
                        cert.Subject,
                        cn,
                        cert.SerialNumber,
                        cert.Issuer,
                        reader,
                        cert.GetCertHashString(),
                        cert.GetEffectiveDateString(),
                        cert.GetExpirationDateString()
                        ));
                }
            }

            // Records are joined with the same tab as fields, so callers must split the result
            // into groups of eight. With no certificates the result is an empty string.
            return string.Join("\t", certInfo);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private static unsafe Boolean isSCULiLicenseStillValid(ILicenseFileClientServiceBootstrapper bootstrapper)
        {
            DateTime now;
            // Get LIU/IP license details
            ILicenseFile licenseFileRead = bootstrapper.GetLoadedLicenseFile();
            if (licenseFileRead != null)
            {
                now = DateTime.Now;

                List<Application> Apps = licenseFileRead.Applications;
                for (int j = 0; j < Apps.Count; ++j)
                {
                    if (Apps[j].Name.Equals(new string(Module1.LicenseApplicationName)))
                    {
                        List<License> licenses = Apps[j].Licenses;
                        for (int k = 0; k < licenses.Count; ++k)
                        {
                            // Strictly later only: a GrantedUntil equal to now gives Compare 0 and
                            // does not count as valid.
                            if (System.DateTime.Compare(licenses[k].GrantedUntil, now) > 0)
                            {
                                return true; // At least one license is still valid
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the first certificate whose hash string equals sHashStr with case-sensitive
        /// ordinal matching, or null if none matches. Only the temporary X509Certificate2 is
        /// disposed; the returned SmartcardCertificate is not.
        /// </summary>
        private static SmartcardCertificate FindCertificateWithHashString(IEnumerable<SmartcardCertificate> enumCertif, String sHashStr)
        {
            X509Certificate2 cert = null;
            foreach (SmartcardCertificate i_smartCert in enumCertif)
            {
                using (cert = new X509Certificate2((System.Security.Cryptography.X509Certificates.X509Certificate)i_smartCert.Certificate.GetCertificate()))
                {
                    if (!cert.GetCertHashString().Equals(sHashStr))
                        continue;

                    return i_smartCert;
                }
            }
            return null;
        }
#endregion
    }
}
