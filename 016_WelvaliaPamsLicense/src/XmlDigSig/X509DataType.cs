// The xmldsig types (http://www.w3.org/2000/09/xmldsig#) that LicenseFile.Signature holds, beside the others of this folder.
namespace Welvalia.Pams.License.XmlDigSig
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    /// Maps X509Data. Items holds each child in document order. X509CRL, X509Certificate and
    /// X509SKI become base64-decoded byte arrays, X509IssuerSerial becomes its class,
    /// X509SubjectName becomes a string, and any other element becomes an XmlElement. Three of
    /// those names share the byte[] type, so at the same index ItemsElementName must name the
    /// element of each entry. The serializer fills that array when reading; when writing, the
    /// caller must fill it in step with Items.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    [XmlRoot("X509Data", Namespace = "http://www.w3.org/2000/09/xmldsig#", IsNullable = false)]
    [SuppressMessage("Performance", "CA1819:Properties should not return arrays", Justification = "We don't realy need to change this for the moment")]
    public class X509DataType
    {
        /// <StatementCoverageIntentional/>
        [XmlAnyElement]
        [XmlElement("X509CRL", typeof(byte[]), DataType = "base64Binary")]
        [XmlElement("X509Certificate", typeof(byte[]), DataType = "base64Binary")]
        [XmlElement("X509IssuerSerial", typeof(X509IssuerSerialType))]
        [XmlElement("X509SKI", typeof(byte[]), DataType = "base64Binary")]
        [XmlElement("X509SubjectName", typeof(string))]
        [XmlChoiceIdentifier("ItemsElementName")]
        public object[] Items { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlElement("ItemsElementName")]
        [XmlIgnore]
        public ItemsChoiceType[] ItemsElementName { get; set; }
    }

    /// <summary>
    /// Maps X509IssuerSerial: the issuer's distinguished name as text, plus the certificate serial
    /// number. The serial is an xs:integer kept as a string, so a serial longer than any .NET
    /// integer type keeps all of its digits.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    [XmlRoot("X509IssuerSerial", Namespace = "http://www.w3.org/2000/09/xmldsig#", IsNullable = false)]
    [SuppressMessage("Performance", "CA1819:Properties should not return arrays", Justification = "We don't realy need to change this for the moment")]
    public class X509IssuerSerialType
    {
        /// <StatementCoverageIntentional/>
        public string X509IssuerName { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlElement(DataType = "integer")]
        public string X509SerialNumber { get; set; }
    }
}
