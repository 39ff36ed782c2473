/*
 * Reads a license file from a stream the caller supplies. It plugs into the shared repository base
 * with the stream itself as the identifier. The license file is deserialized from that stream, and
 * the same stream is handed back when the base asks for one.
 */
using Welvalia.Pams.License.Client.Contracts.Services;
using Welvalia.Pams.License.Services.Contracts;
using PostSharp.Patterns.Contracts;
using SystemInterface.IO;

namespace Welvalia.Pams.License.Client.Repositories
{
    public class LicenseFileStreamRepository : LicenseFileRepositoryBase<IStream>, ILicenseFileStreamRepository
    {
        private readonly IXmlSerializationService xmlSerializationService;

        public LicenseFileStreamRepository([NotNull] IXmlSerializationService xmlSerializationService, [NotNull] ILicenseFileAuthenticationService licenseFileAuthenticationService)
            : base(licenseFileAuthenticationService)
        {
            this.xmlSerializationService = xmlSerializationService;
        }

        /// <summary>
        /// Deserializes the concrete LicenseFile type from the stream, starting at the stream's
        /// current position.
        /// </summary>
        protected override ILicenseFile GetLicenseFileFromIdentifier(IStream identifier)
        {
            return this.xmlSerializationService.Deserialize<LicenseFile>(identifier);
        }

        protected override IStream GetStreamWrapFromIdentifier(IStream identifier)
        {
            // The identifier already is the stream, so it is returned unchanged and not copied.
            return identifier;
        }
    }
}
