/*
 * Drives the licence client through a bootstrapper made for the "SCULi" application. xUnit creates
 * a new instance for each test, so each test gets its own temporary working folder, a
 * RecordingNotifier and a bootstrapper, and Dispose removes them all. A licence signed by the
 * throw-away certificate has to be refused as not genuine even when its signature holds. Other
 * tests cover a missing licence, an expired one, tampering, domain matching and a refused download
 * from a local WCF host.
 */
namespace Licensing.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.ServiceModel;
    using System.Xml;
    using LicenseServer;
    using SystemWrapper;
    using SystemWrapper.IO;
    using Welvalia.Contracts.UserInterface;
    using Welvalia.Cryptography.Exceptions;
    using Welvalia.Cryptography.SignatureVerification;
    using Welvalia.Identity;
    using Welvalia.Pams.License;
    using Welvalia.Pams.License.Client;
    using Welvalia.Pams.License.Client.NativeHelpers;
    using Welvalia.Pams.License.Client.Repositories;
    using Welvalia.Pams.License.Client.Services;
    using Welvalia.Pams.License.Exceptions;
    using Welvalia.Pams.License.Services;
    using Xunit;

    public class LicensingClientTests : IDisposable
    {
        /// <summary>
        /// A GUID in "N" format (32 hex digits, no dashes) gives every instance its own folder, so
        /// no two tests see each other's stored files.
        /// </summary>
        private readonly string workingDir = Path.Combine(Path.GetTempPath(), "licensing-tests-" + Guid.NewGuid().ToString("N"));
        private readonly RecordingNotifier notifier = new RecordingNotifier();
        private readonly ILicenseFileClientServiceBootstrapper bootstrapper;

        /// <summary>
        /// AuthenticateOnce is passed as the authentication strategy, and every notification goes
        /// to the recording notifier.
        /// </summary>
        public LicensingClientTests()
        {
            this.bootstrapper = new LicenseFileClientServiceBootstrapperFactory().Create("SCULi", this.workingDir, SupportedAuthenticationStrategies.AuthenticateOnce, this.notifier);
        }

        public static string Fixture(string name) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);

        public static string SelfMadeLicenseFile(string folder, DateTime grantedUntil)
        {
            // A random file name keeps several calls in one folder from overwriting each other.
            var path = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".xml");
            LicenseFileMaker.WriteSigned(LicenseFileMaker.Make(Fixture("new-user.cer"), grantedUntil), path, Fixture("throwaway-signer.pfx"));
            return path;
        }

        public void Dispose()
        {
            ((IDisposable)this.bootstrapper).Dispose();
            // Runs after the bootstrapper is disposed and deletes the folder with everything in
            // it; Directory.Delete throws if the folder is missing, so the folder must exist by
            // then.
            Directory.Delete(this.workingDir, true);
        }

        [Fact]
        public void NoReaderGivesNoIdentityCertificates()
        {
            // With no identity certificates available, the expected result is an empty list, not
            // an exception.
            Assert.Empty(this.bootstrapper.GetAvailableIdentityCertificates());
        }

        [Fact]
        public void SelfMadeLicenseFileIsRefusedAsNotGenuine()
        {
            // The 2030 end date keeps the licence unexpired, so any refusal has to come from the
            // signer check.
            var path = SelfMadeLicenseFile(this.workingDir, new DateTime(2030, 12, 31));

            Assert.Throws<LicenseFileNotAuthenticatedException>(() => this.bootstrapper.GetLicenseFile<ILicenseFileDiskFileRepository, Uri>(new Uri(path)));
        }

        [Fact]
        public void MissingLicenseRefusesRights()
        {
            // With nothing imported, both right checks throw NoMatchingLicenseFileException
            // instead of answering false.
            Assert.Throws<NoMatchingLicenseFileException>(() => this.bootstrapper.IsRightGranted("sculi:5", "Read"));
            Assert.Throws<NoMatchingLicenseFileException>(() => this.bootstrapper.LoadRightsForIdentities(UserIdentity(), null));
        }

        [Fact]
        public void StoredSelfMadeLicenseIsRefusedWhenRightsAreLoaded()
        {
            var source = SelfMadeLicenseFile(this.workingDir, new DateTime(2030, 12, 31));
            // ReadWithoutCheck gives the import a plain deserialized object, with no signature
            // check on the way in.
            this.bootstrapper.ImportLicenseFile(ReadWithoutCheck(source));

            // The stored copy keeps the namespace that was signed, so its signature still holds: only the signer is refused.
            var stored = Directory.GetFiles(this.workingDir, "*.xml").Single(f => f != source && !f.EndsWith(IdentitiesToFilenameMappingsPersistenceService.MappingsListFileName));
            // Single throws unless the import stored exactly one licence XML besides the source
            // and the mappings list.
            Assert.True(IsSignatureCorrect(File.ReadAllText(stored)));
            // The signature verified just above, so this refusal comes from the signer alone.
            Assert.Throws<LicenseFileNotAuthenticatedException>(() => this.bootstrapper.LoadRightsForIdentities(UserIdentity(), null));
        }

        [Fact]
        public void ExpiredLicenseIsReportedAndNotStored()
        {
            // The licence is made unsigned and ends on 1 June 2020, so it is already expired.
            this.bootstrapper.ImportLicenseFile(LicenseFileMaker.Make(Fixture("new-user.cer"), new DateTime(2020, 6, 1)));

            Assert.Equal(NotificationType.Error, this.notifier.Prompted);
            // No mappings list is written, which shows the expired licence was not stored.
            Assert.False(File.Exists(Path.Combine(this.workingDir, IdentitiesToFilenameMappingsPersistenceService.MappingsListFileName)));
        }

        [Fact]
        public void TamperedAndUnsignedFilesAreRefused()
        {
            var signed = SelfMadeLicenseFile(this.workingDir, new DateTime(2030, 12, 31));
            // Changing Read to Write keeps the XML well formed but changes the signed content.
            var tampered = File.ReadAllText(signed).Replace("<SecuredEntity>Read</SecuredEntity>", "<SecuredEntity>Write</SecuredEntity>");
            var unsigned = File.ReadAllText(signed);
            // Cuts the text at the first "<Signature" and closes the root by hand, because
            // WriteSigned appends the signature as the root's last child.
            unsigned = unsigned.Substring(0, unsigned.IndexOf("<Signature", StringComparison.Ordinal)) + "</LicenseFile>";

            // Checks the signatures directly first, so a refusal below is not mistaken for a
            // signer rejection.
            Assert.True(IsSignatureCorrect(File.ReadAllText(signed)));
            Assert.False(IsSignatureCorrect(tampered));
            Assert.Throws<LicenseFileNotAuthenticatedException>(() => this.bootstrapper.GetLicenseFile<ILicenseFileStreamRepository, SystemInterface.IO.IStream>(Stream(tampered)));
            // Without a signature the error is SignatureNotFoundException rather than a failed
            // authentication.
            Assert.Throws<SignatureNotFoundException>(() => this.bootstrapper.GetLicenseFile<ILicenseFileStreamRepository, SystemInterface.IO.IStream>(Stream(unsigned)));
        }

        [Theory]
        [InlineData("sculi:5", 2030, true)]
        [InlineData("sculi:50", 2030, false)]
        [InlineData("sculi:5", 2020, false)]
        public void RightNeedsDomainMatchAndUnexpiredLicense(string context, int grantedUntilYear, bool granted)
        {
            var licenseFile = LicenseFileMaker.Make(Fixture("new-user.cer"), new DateTime(grantedUntilYear, 6, 1));
            // The reader is called directly on an unsigned object, so only domain matching and
            // expiry decide the result.
            var reader = new SecuredEntitiesReaderService(new LiuipValidatorFactory(), new DateTimeWrap(), new ApplicationProvider());

            // Traced through the cases: sculi:5 lies within 1..10 and the licence runs to 2030, so
            // Read is granted; sculi:50 is outside the range; a 2020 end date has already passed.
            Assert.Equal(granted, reader.GetAuthorizedSecuredEntities(new[] { "SCULi" }, context, licenseFile).Contains("Read"));
        }

        [Fact]
        public void DownloadIsRefusedWithTheServerFault()
        {
            // The test expects Module1.GetHRForException to give 5 for the NoRightsGrantedFault.
            Assert.Equal(5, Module1.GetHRForException(DownloadFault(this.bootstrapper)));
        }

        public static Exception DownloadFault(ILicenseFileClientServiceBootstrapper bootstrapper)
        {
            // Listens on loopback port 8734, a fixed port, so two runs at the same time would
            // clash; disposing the host closes it after the assertion.
            using (var host = new ServiceHost(new RefusingLicenseService(), new Uri("http://127.0.0.1:8734/LicenseService")))
            {
                // An empty address puts the endpoint at the host's base URI.
                host.AddServiceEndpoint(typeof(Welvalia.Pams.License.Services.Contracts.ILicenseService), new BasicHttpBinding(), string.Empty);
                host.Open();
                // The second pattern has ten wildcard fields after PME1.ID, the same count as a V1
                // Liuid, so it matches any such identifier.
                var identifier = new LicenseFileWebServiceIdentifier(new LiuipIdentity("sculi:5"), new LiuipIdentity("PME1.ID:*:*:*:*:*:*:*:*:*:*"));
                // Hands the caught fault back so other tests can inspect it.
                return Assert.Throws<FaultException<NoRightsGrantedFault>>(() => bootstrapper.GetLicenseFile<ILicenseFileWebServiceRepository, LicenseFileWebServiceIdentifier>(identifier));
            }
        }

        /// <summary>
        /// The same certificate bytes that Make puts on the licence's file owner.
        /// </summary>
        private static CertificateIdentity UserIdentity() => new CertificateIdentity { LicenseCarrierCertificate = File.ReadAllBytes(Fixture("new-user.cer")) };

        private static LicenseFile ReadWithoutCheck(string path)
        {
            using (var stream = new FileWrap().OpenRead(path))
            {
                return new XmlSerializationService().Deserialize<LicenseFile>(stream);
            }
        }

        private static SystemInterface.IO.IStream Stream(string xml)
        {
            var stream = new MemoryStreamWrap();
            var bytes = System.Text.Encoding.UTF8.GetBytes(xml);
            stream.StreamInstance.Write(bytes, 0, bytes.Length);
            // Rewinds after writing; otherwise a repository would start reading at the end and
            // find no XML.
            stream.Seek(0, SeekOrigin.Begin);
            return stream;
        }

        /// <summary>
        /// Only checks that the XML signature is intact; it does not check who signed.
        /// </summary>
        private static bool IsSignatureCorrect(string xml)
        {
            var service = new SignatureVerificationService();
            var document = new XmlDocument();
            document.LoadXml(xml);
            return service.Verify(service.GetSignedXml(document, service.GetXmlSignatureFromXmlDocument(document)));
        }

        /// <summary>
        /// Keeps only the most recent notification type; PromptUser always answers OK, so code that
        /// prompts goes on as if confirmed.
        /// </summary>
        private sealed class RecordingNotifier : IUserNotificationService
        {
            public NotificationType? Prompted { get; private set; }

            public void NotifyUser(string title, string message, NotificationType type) => this.Prompted = type;

            public void NotifyUser(string message, NotificationType type) => this.Prompted = type;

            /// <summary>
            /// Records Exception whatever the message is.
            /// </summary>
            public void NotifyUserOfException(Exception exception, string message) => this.Prompted = NotificationType.Exception;

            public PromptResult PromptUser(string title, string message, NotificationType type, NotificationButton buttons)
            {
                this.Prompted = type;
                return PromptResult.OK;
            }

            public PromptResult PromptUser(string message, NotificationType type, NotificationButton buttons) => this.PromptUser(string.Empty, message, type, buttons);
        }
    }
}
