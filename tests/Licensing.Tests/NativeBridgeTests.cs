/*
 * Exercises the native licensing bridge through Module1's pointer-based entry points. Each test
 * creates a wrapper handle in a temporary directory of its own, drives calls on that handle,
 * releases it and checks the integer result codes. Strings are pinned with fixed so their char
 * pointers stay valid during the native calls, and out values come back through the addresses of
 * locals.
 */
namespace Licensing.Tests
{
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using Xunit;

    public unsafe class NativeBridgeTests : IDisposable
    {
        private const int UnknownHandle = -2147024809; // E_INVALIDARG: ArgumentException("Unknown handle")

        /// <summary>
        /// A fresh directory name for each test instance, since xUnit builds one instance per test;
        /// Dispose removes it with its contents.
        /// </summary>
        private readonly string workingDir = Path.Combine(Path.GetTempPath(), "licensing-bridge-tests-" + Guid.NewGuid().ToString("N"));

        public void Dispose() => Directory.Delete(this.workingDir, true);

        [Fact]
        public void HandleLivesFromCreateToRelease()
        {
            int handle, granted;
            char* tsv;
            fixed (char* dir = this.workingDir, context = "sculi:5", right = "Read")
            {
                Assert.Equal(0, Module1.CreatePamsSdkWrapper(dir, &handle));
                Assert.Equal(0, Module1.GetCertificatesInfoAsTSV(handle, &tsv));
                // A new wrapper holds no certificates, so the returned BSTR converts to an empty
                // string.
                Assert.Equal(string.Empty, Marshal.PtrToStringBSTR((IntPtr)tsv));
                Assert.Equal(0, Module1.ReleasePamsSdkWrapper(handle));
                // Once released, the handle is unknown: both a right check and a second release
                // return UnknownHandle.
                Assert.Equal(UnknownHandle, Module1.VerifyRight(handle, context, right, &granted));
                Assert.Equal(UnknownHandle, Module1.ReleasePamsSdkWrapper(handle));
            }
        }

        [Fact]
        public void RefusalsMapToTheirHResults()
        {
            int handle, granted;
            // A licence file made by the licensing client test helper in the temp folder, passed
            // to the bridge as a file URI.
            var licenseFile = new Uri(LicensingClientTests.SelfMadeLicenseFile(Path.GetTempPath(), new DateTime(2030, 12, 31))).AbsoluteUri;
            fixed (char* dir = this.workingDir, uri = licenseFile, context = "sculi:5", right = "Read", noIdentity = string.Empty)
            {
                Assert.Equal(0, Module1.CreatePamsSdkWrapper(dir, &handle));
                Assert.Equal(-2146893818, Module1.ImportLicenseFile(handle, uri)); // not genuine
                Assert.Equal(1307, Module1.SetCurrentIdentity(handle, noIdentity)); // no token plugged
                Assert.Equal(-2147024894, Module1.VerifyRight(handle, context, right, &granted)); // no licence
                Assert.Equal(0, Module1.ReleasePamsSdkWrapper(handle));
            }

            // The URI is turned back into a local path to delete the file, which lies outside
            // workingDir.
            File.Delete(new Uri(licenseFile).LocalPath);
        }
    }
}
