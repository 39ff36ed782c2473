using System.Xml.Serialization;
using JetBrains.Annotations;

namespace Welvalia.Pams.License.Services
{
    /// <summary>
    /// A license file service response.
    /// </summary>
    public class LicenseFileServiceResponse
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseFileServiceResponse"/> class.
        /// </summary>
        public LicenseFileServiceResponse()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseFileServiceResponse"/> class.
        /// </summary>
        /// <param name="licenseFile">licenseFile</param>
        public LicenseFileServiceResponse([CanBeNull] LicenseFile licenseFile)
        {
            // Null is accepted and stored as is, so consumers must handle a response without a
            // license file.
            LicenseFile = licenseFile;
        }

        /// <summary>
        /// Gets or sets the license file.
        /// </summary>
        /// <value>
        /// The license file.
        /// </value>
        [XmlElement(Namespace = LicenseFile.LicenseServiceNamespace)]
        public LicenseFile LicenseFile { get; set; }
    }
}
