/*
 * Links a file name to the identities of its file owner and license owner; the XmlInclude
 * attributes let either property hold a LiuipIdentity or a CertificateIdentity.
 */
namespace Welvalia.Pams.License
{
    using System.CodeDom.Compiler;
    using System.Xml.Serialization;

    [XmlInclude(typeof(LiuipIdentity))]
    [XmlInclude(typeof(CertificateIdentity))]
    public class IdentitiesToFilenameMapping : IIdentitiesToFilenameMapping
    {
        /// <StatementCoverageIntentional/>
        public string Filename { get; set; }

        /// <StatementCoverageIntentional/>
        public IdentityBase FileOwner { get; set; }

        /// <StatementCoverageIntentional/>
        public IdentityBase LicenseOwner { get; set; }
    }
}
