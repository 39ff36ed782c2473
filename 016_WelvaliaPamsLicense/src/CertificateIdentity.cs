/*
 * Represents an identity backed by a certificate plus a cipher key, both carried as base64
 * elements in the license XML. Equality is by certificate content: Equals parses both certificates
 * and compares their raw bytes, and the key plays no part. The hash is computed directly from the
 * stored certificate bytes. Both IEquatable implementations forward to the object override.
 */
namespace Welvalia.Pams.License
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using System.Xml.Serialization;
    using SystemWrapper.IO;
    using SystemWrapper.Security.Certificate;
    
    [Serializable]
    [DebuggerDisplay("CertificateIdentity: LicenseCarrierCertificate={LicenseCarrierCertificate}")]
    [XmlType(TypeName = "CertificateIdentity")]
    [SuppressMessage("Performance", "CA1819:Properties should not return arrays", Justification = "We don't realy need to change this for the moment")]
    public class CertificateIdentity : IdentityBase, ICertificateIdentity, IEquatable<ICertificateIdentity>, IEquatable<CertificateIdentity>
    {
        /// <StatementCoverageIntentional/>
        [XmlElement(typeof(byte[]), DataType = "base64Binary")]
        public byte[] CipherKey { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlElement(typeof(byte[]), DataType = "base64Binary")]
        public byte[] LicenseCarrierCertificate { get; set; }

        /// <StatementCoverageIntentional/>
        public override bool Equals(object obj)
        {
            // Any object that is not an ICertificateIdentity, including null, is unequal;
            // otherwise a certificate is built from each side on every call and their raw data are
            // compared byte by byte.
            return obj is ICertificateIdentity otherCertificateIdentity && GetRawCertData(otherCertificateIdentity).SequenceEqual(GetRawCertData(this));
        }

        public override int GetHashCode()
        {
            if (this.LicenseCarrierCertificate == null)
            {
                return 0;
            }

            // Folds the bytes as (hash * 31) XOR byte, starting from 0: for bytes {1, 2} that
            // gives 0*31^1 = 1, then 1*31^2 = 29.
            return this.LicenseCarrierCertificate.Aggregate(0, (current, b) => current * 31 ^ b);
        }

        /// <StatementCoverageIntentional/>
        bool IEquatable<CertificateIdentity>.Equals(CertificateIdentity other)
        {
            return this.Equals(other);
        }

        /// <StatementCoverageIntentional/>
        bool IEquatable<ICertificateIdentity>.Equals(ICertificateIdentity other)
        {
            return this.Equals(other);
        }

        private static IEnumerable<byte> GetRawCertData(ICertificateIdentity certificateIdentity)
        {
            return new X509CertificateFactoryWrap(new FileWrap(), new PathWrap()).Create(certificateIdentity.LicenseCarrierCertificate).GetRawCertData();
        }
    }
}
