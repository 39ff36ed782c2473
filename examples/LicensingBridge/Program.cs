// Example: the native caller's part for the licensing bridge. Usage:
//   LicensingBridge.exe <workingDir> <licenseFile.xml> <contextLiuid> <right>
// Calls each export shim of Module1 in the order a native caller does and prints its HRESULT (0 = S_OK).
namespace LicensingBridge
{
    using System;
    using System.IO;
    using System.Runtime.InteropServices;

    public static unsafe class Program
    {
        /// <summary>
        /// Pins every string for the whole run so each call receives a stable char pointer; the
        /// license file goes in as a file URI, and the PME path points to PME1 inside the working
        /// folder.
        /// </summary>
        public static void Main(string[] args)
        {
            int handle, granted, carrierId;
            char* tsv;
            fixed (char* workingDir = Path.GetFullPath(args[0]), licenseFile = new Uri(Path.GetFullPath(args[1])).AbsoluteUri, context = args[2], right = args[3], pmePath = Path.GetFullPath(Path.Combine(args[0], "PME1")), hash = "0")
            {
                // Every later call uses the handle written here.
                Print("CreatePamsSdkWrapper", Module1.CreatePamsSdkWrapper(workingDir, &handle), "handle " + handle);
                var hr = Module1.GetCertificatesInfoAsTSV(handle, &tsv);
                // The TSV is read as a BSTR only when the call returned 0; otherwise certificates
                // stays null.
                var certificates = hr == 0 ? Marshal.PtrToStringBSTR((IntPtr)tsv) : null;
                Print("GetCertificatesInfoAsTSV", hr, "\"" + certificates + "\"");
                Print("ImportLicenseFile", Module1.ImportLicenseFile(handle, licenseFile), null);
                Print("ImportPMELicenseFile", Module1.ImportPMELicenseFile(handle, licenseFile), null);
                Print("DownloadAndSaveToDiskPME1LicenseFile", Module1.DownloadAndSaveToDiskPME1LicenseFile(handle, pmePath, hash), null);
                // The certificate TSV text is passed unchanged as the identity, or an empty string
                // when none was read; it is pinned only for this call.
                fixed (char* identity = certificates ?? string.Empty)
                {
                    Print("SetCurrentIdentity", Module1.SetCurrentIdentity(handle, identity), null);
                }

                Print("VerifyRight", Module1.VerifyRight(handle, context, right, &granted), "granted " + granted);
                Print("VerifyIdentity", Module1.VerifyIdentity(handle, &granted), "authenticated " + granted);
                Print("GetLicenseCarrierId", Module1.GetLicenseCarrierId(handle, &carrierId), "carrier " + carrierId);
                Print("ResetRights", Module1.ResetRights(handle), null);
                Print("ReleasePamsSdkWrapper", Module1.ReleasePamsSdkWrapper(handle), null);
                // Called after the release to show what HRESULT comes back for a released handle;
                // no result text is printed.
                Print("VerifyRight (released handle)", Module1.VerifyRight(handle, context, right, &granted), null);
            }
        }

        private static void Print(string call, int hresult, string result)
        {
            // Prints the HRESULT as eight hex digits and in decimal, and appends the result only
            // for 0 with a non-null result, e.g. "VerifyRight: HRESULT 0x00000000 (0), granted 1".
            Console.WriteLine("{0}: HRESULT 0x{1:X8} ({1}){2}", call, hresult, hresult == 0 && result != null ? ", " + result : string.Empty);
        }
    }
}
