/*
 * Root of a license file: owners, dates, note, applications and an XML signature, placed under the
 * namespace constant declared in the class and tagged with a schemaVersion attribute. The
 * constructor stamps the current schema version from GlobalConstants; when a file is read, a
 * schemaVersion attribute in it overwrites that default. The data check reduces to expiry, as
 * IsDataValid is the negation of IsExpired.
 */
namespace Welvalia.Pams.License
{
	using System;
	using JetBrains.Annotations;
    using System.CodeDom.Compiler;
	using System.Collections.Generic;
	using System.Xml.Serialization;
    using Cryptography;
    using XmlDigSig;

	[Serializable]
	[XmlType(Namespace = LicenseServiceNamespace)]
	[XmlRoot(Namespace = LicenseServiceNamespace, IsNullable = false)]
    public sealed class LicenseFile : ILicenseFile
    {
        /// <StatementCoverageIntentional/>
        public LicenseFile()
        {
            // Must exist before deserialization, since Applications has no setter and the
            // serializer adds into it.
            this.Applications = new List<Application>();
            this.SchemaVersion = GlobalConstants.LicenseFileSchema;
        }

        public const string LicenseServiceNamespace = "http://pams.welvalia.example/license";

        /// <StatementCoverageIntentional/>
        [XmlArrayItem("Application")]
        [XmlArray(Order = 6)]
        public List<Application> Applications { get; }

        /// <StatementCoverageIntentional/>
        [XmlElement(Order = 3)]
        public DateTime CreationDate { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlElement(Order = 4)]
        public DateTime ExpirationDate { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlIgnore]
        public bool ExpirationDateSpecified { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlElement(Order = 1)]
        public User FileOwner { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlElement(Order = 2)]
        public User LicenseOwner { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlElement(IsNullable = true, Order = 5)]
        public string Note { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlAttribute(AttributeName = "schemaVersion")]
        public decimal SchemaVersion { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlElement(Namespace = "http://www.w3.org/2000/09/xmldsig#", Order = 7)]
        public SignatureType Signature { get; set; }
        
        /// <StatementCoverageIntentional/>
        public bool IsDataValid()
        {
            return !this.IsExpired();
        }

        /// <StatementCoverageIntentional/>
        public bool IsExpired()
        {
            // Only a file that carries an expiration date can expire; the date is converted to
            // UTC, with an unspecified-kind value taken as local time, and must lie strictly
            // before the current UTC time.
            return this.ExpirationDateSpecified && TimeZoneInfo.ConvertTimeToUtc(this.ExpirationDate) < DateTime.UtcNow;
        }

        /// <StatementCoverageIntentional/>
        public bool IsIntegrityValid()
        {
            return true;
        }
    }
}
