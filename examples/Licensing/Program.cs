// Example: a program's part for the licensing client. Usage (working folder first, then one job):
//   Licensing.exe <workingDir> certs
//   Licensing.exe <workingDir> import <licenseFile.xml>
//   Licensing.exe <workingDir> mcom <licenseFile.xml>
//   Licensing.exe <workingDir> right <identity> <contextLiuid> <right>
//   Licensing.exe <workingDir> download <identity> <applicationLiuip>
// <identity> is a certificate file (a certificate identity: its download asks for the smart card PIN) or a LIUID.
namespace Licensing
{
    using System;
    using System.IO;
    using Welvalia.Pams.License;
    using Welvalia.Pams.License.Client;
    using Welvalia.Pams.License.Client.NativeHelpers;
    using Welvalia.Pams.License.Client.Repositories;

    public static class Program
    {
        /// <summary>
        /// Exit codes: 0 when the job finished, 2 for an unknown job and 1 when any call inside the
        /// try throws.
        /// </summary>
        public static int Main(string[] args)
        {
            // The working folder is made absolute first, so a relative folder is resolved against
            // the current directory; the bootstrapper is created before the try, so the finally
            // disposes it on every path out of the switch.
            var bootstrapper = new LicenseFileClientServiceBootstrapperFactory().Create("SCULi", Path.GetFullPath(args[0]), SupportedAuthenticationStrategies.AuthenticateOnce);
            try
            {
                // args[1] picks the job, and each case reads its own extra arguments from args[2]
                // on.
                switch (args[1])
                {
                    case "certs":
                        // Counts while listing, so the total line is printed even when no
                        // certificate is found: "0 identity certificate(s) found".
                        var count = 0;
                        foreach (var certificate in bootstrapper.GetAvailableIdentityCertificates())
                        {
                            Console.WriteLine("{0}\t{1}", certificate.ContainerName, certificate.LinkedSmartcard.SmartcardReader.ReaderName);
                            count++;
                        }

                        Console.WriteLine("{0} identity certificate(s) found", count);
                        break;
                    case "import":
                        // The file is read through the disk repository from a file URI built from
                        // the absolute path, then imported.
                        bootstrapper.ImportLicenseFile(bootstrapper.GetLicenseFile<ILicenseFileDiskFileRepository, Uri>(new Uri(Path.GetFullPath(args[2]))));
                        Console.WriteLine("imported");
                        break;
                    case "mcom":
                        // Read the same way as for import, but saved for Mcom instead of being
                        // imported.
                        bootstrapper.SaveLicenseFileForMcom(bootstrapper.GetLicenseFile<ILicenseFileDiskFileRepository, Uri>(new Uri(Path.GetFullPath(args[2]))));
                        Console.WriteLine("saved for Mcom");
                        break;
                    case "right":
                        // Rights are loaded for the identity before the two queries below; the
                        // right check takes the context LIUID from args[3] and the right from
                        // args[4].
                        bootstrapper.LoadRightsForIdentities(Identity(args[2]), null);
                        Console.WriteLine("identity authenticated: {0}", bootstrapper.IsIdentityAuthenticated());
                        Console.WriteLine("right granted: {0}", bootstrapper.IsRightGranted(args[3], args[4]));
                        break;
                    case "download":
                        // Goes through the web service repository, keyed by the identity and the
                        // application's LIUIP; a null result prints "downloaded: False".
                        var licenseFile = bootstrapper.GetLicenseFile<ILicenseFileWebServiceRepository, LicenseFileWebServiceIdentifier>(
                            new LicenseFileWebServiceIdentifier(Identity(args[2]), new LiuipIdentity(args[3])));
                        Console.WriteLine("downloaded: {0}", licenseFile != null);
                        break;
                    default:
                        Console.WriteLine("usage: Licensing.exe <workingDir> certs | import <licenseFile.xml> | mcom <licenseFile.xml> | right <identity> <contextLiuid> <right> | download <identity> <applicationLiuip>");
                        return 2;
                }

                return 0;
            }
            catch (Exception e)
            {
                // Every exception from a job ends here, printed with its full type name and
                // message.
                Console.WriteLine("refused: {0}: {1}", e.GetType().FullName, e.Message);
                return 1;
            }
            finally
            {
                ((IDisposable)bootstrapper).Dispose();
            }
        }

        private static IdentityBase Identity(string value)
        {
            // An existing file is read as a certificate carrier; any other text becomes a
            // LiuipIdentity, so a mistyped file name is passed on as an identity string.
            return File.Exists(value) ? new CertificateIdentity { LicenseCarrierCertificate = File.ReadAllBytes(value) } : (IdentityBase)new LiuipIdentity(value);
        }
    }
}
