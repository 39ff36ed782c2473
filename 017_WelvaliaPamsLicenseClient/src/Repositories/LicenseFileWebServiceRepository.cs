/*
 * Fetches a license file from a remote license service for an owner and application. If the owner
 * is a certificate identity, Get first authenticates that owner and attaches the resulting
 * certificate to the channel factory. It then calls the service and re-serializes the returned
 * file into a fresh stream, which is passed to CheckAuthenticity. The channel factory is created
 * lazily and kept in a property, so any certificate set on it stays there for later calls.
 */
using System;
using System.IO;
using Welvalia.Identity;
using Welvalia.Pams.License.Client.AuthenticationServices;
using Welvalia.Pams.License.Client.Contracts.Services;
using Welvalia.Pams.License.Client.Exceptions;
using Welvalia.Pams.License.Helpers;
using Welvalia.Pams.License.Services.Contracts;
using PostSharp.Patterns.Contracts;
using SystemInterface.IO;
using SystemWrapper.IO;
using Unity;

namespace Welvalia.Pams.License.Client.Repositories
{
    public class LicenseFileWebServiceRepository : LicenseFileRepositoryBase<LicenseFileWebServiceIdentifier>, ILicenseFileWebServiceRepository
    {
        private readonly IAuthenticationService authenticationService;
        private readonly string endpointConfigurationName;
        private readonly Func<IStream> streamWrapFactory;
        private readonly IXmlSerializationService xmlSerializationService;

        /// <summary>
        /// Unity uses this constructor; it supplies a factory that makes a new MemoryStreamWrap for
        /// each check.
        /// </summary>
        [InjectionConstructor]
        public LicenseFileWebServiceRepository([NotNull] string endpointConfigurationName, [NotNull] IXmlSerializationService xmlSerializationService, [NotNull] ILicenseFileAuthenticationService licenseFileAuthenticationService, [NotNull] IAuthenticationService authenticationService)
            : this(endpointConfigurationName, xmlSerializationService, licenseFileAuthenticationService, () => new MemoryStreamWrap(), authenticationService)
        { }

        public LicenseFileWebServiceRepository([NotNull] string endpointConfigurationName, [NotNull] IXmlSerializationService xmlSerializationService, [NotNull] ILicenseFileAuthenticationService licenseFileAuthenticationService, [NotNull] Func<IStream> streamWrapFactory, [NotNull] IAuthenticationService authenticationService)
            : base(licenseFileAuthenticationService)
        {
            this.endpointConfigurationName = endpointConfigurationName;
            this.xmlSerializationService = xmlSerializationService;
            this.streamWrapFactory = streamWrapFactory;
            this.authenticationService = authenticationService;
        }

        /// <summary>
        /// Left null, it is created from endpointConfigurationName on first use; setting it lets a
        /// caller supply another factory.
        /// </summary>
        public IChannelWrapFactory<ILicenseService> LicenseServiceFactory { get; set; }

        public override ILicenseFile Get(LicenseFileWebServiceIdentifier identifier)
        {
            var licenseFile = this.GetLicenseFileFromIdentifier(identifier);

            // A null license file skips the authenticity check, and Get returns null.
            if (licenseFile != null)
            {
                // The stream is disposed once CheckAuthenticity has finished with it.
                using (var memoryStream = this.GetStreamWrapFromLicenseFile(licenseFile))
                    this.CheckAuthenticity(memoryStream);
            }

            return licenseFile;
        }

        protected override ILicenseFile GetLicenseFileFromIdentifier(LicenseFileWebServiceIdentifier identifier)
        {
            var licenseOwner = identifier.LicenseOwner;
            var application = identifier.Application;

            if (this.LicenseServiceFactory == null)
                this.LicenseServiceFactory = new ChannelWrapFactory<ILicenseService>(this.endpointConfigurationName);

            // Only certificate identities are authenticated; other owners go straight to the
            // service using whatever certificate the factory already holds.
            var signedLicenseOwner = licenseOwner as CertificateIdentity;

            if (signedLicenseOwner != null)
            {
                var authenticateResult = this.authenticationService.Authenticate(signedLicenseOwner);
                // Both a true Result and a non-null Certificate are required; otherwise
                // AuthenticationFailedException is thrown with the Reason, before any channel is
                // opened.
                if (authenticateResult.Result && authenticateResult.Certificate != null)
                    this.LicenseServiceFactory.Certificate = authenticateResult.Certificate.GetCertificate();
                else
                    throw new AuthenticationFailedException(authenticateResult.Reason);
            }

            // The channel is disposed after the response is read.
            using (var channel = this.LicenseServiceFactory.CreateChannel())
            {
                var licenseFileResponse = channel.Service.GetLicenseFile(licenseOwner, application);
                return licenseFileResponse.LicenseFile;
            }
        }

        protected override IStream GetStreamWrapFromIdentifier(LicenseFileWebServiceIdentifier identifier)
        {
            // Always throws; Get builds its stream from the fetched license file instead.
            throw new NotSupportedException("this repository cannot find a StreamWrap out of an identifier. Please use GetStreamWrapFromLicenseFile instead.");
        }

        private IStream GetStreamWrapFromLicenseFile(ILicenseFile licenseFile)
        {
            // Each call gets a new stream from the factory, and the caller owns it and must
            // dispose it.
            var memoryStream = this.streamWrapFactory();

            // The cast requires the concrete LicenseFile type; any other ILicenseFile
            // implementation throws InvalidCastException.
            this.xmlSerializationService.Serialize(memoryStream, (LicenseFile)licenseFile, LicenseFile.LicenseServiceNamespace);
            // Rewinds to the start so the authenticity check reads the whole serialized file and
            // not an empty tail.
            memoryStream.Seek(0, SeekOrigin.Begin);

            return memoryStream;
        }
    }
}
