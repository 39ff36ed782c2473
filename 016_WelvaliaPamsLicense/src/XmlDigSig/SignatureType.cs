// The xmldsig types (http://www.w3.org/2000/09/xmldsig#) that LicenseFile.Signature holds, beside the others of this folder.
namespace Welvalia.Pams.License.XmlDigSig
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    /// Maps the xmldsig Signature root element for XmlSerializer. SignedInfo, SignatureValue and
    /// KeyInfo become child elements named after their properties, all in the xmldsig namespace.
    /// Each entry of Object becomes its own Object element directly under Signature, with no
    /// wrapping element. A null property or array writes no element, because none of them is marked
    /// nullable. Id is written as an attribute of XML type ID.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    [XmlRoot("Signature", Namespace = "http://www.w3.org/2000/09/xmldsig#", IsNullable = false)]
    [SuppressMessage("Performance", "CA1819:Properties should not return arrays", Justification = "We don't realy need to change this for the moment")]
    public class SignatureType
    {
        /// <StatementCoverageIntentional/>
        public SignedInfoType SignedInfo { get; set; }

        /// <StatementCoverageIntentional/>
        public SignatureValueType SignatureValue { get; set; }

        /// <StatementCoverageIntentional/>
        public KeyInfoType KeyInfo { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlElement("Object")]
        public ObjectType[] Object { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlAttribute(DataType = "ID")]
        public string Id { get; set; }
    }

    /// <summary>
    /// Maps SignedInfo: the canonicalization method, the signature method and the Reference
    /// entries. Each reference is written as a sibling Reference element with no wrapper, so a null
    /// or empty Reference array writes none. Id is an optional attribute of XML type ID.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    [XmlRoot("SignedInfo", Namespace = "http://www.w3.org/2000/09/xmldsig#", IsNullable = false)]
    [SuppressMessage("Performance", "CA1819:Properties should not return arrays", Justification = "We don't realy need to change this for the moment")]
    public class SignedInfoType
    {
        /// <StatementCoverageIntentional/>
        public CanonicalizationMethodType CanonicalizationMethod { get; set; }

        /// <StatementCoverageIntentional/>
        public SignatureMethodType SignatureMethod { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlElement("Reference")]
        public ReferenceType[] Reference { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlAttribute(DataType = "ID")]
        public string Id { get; set; }
    }

    /// <summary>
    /// Maps SignatureMethod. The algorithm URI is an attribute. HMACOutputLength is an optional
    /// child whose xs:integer value is kept as a string, the form XmlSerializer uses for that type.
    /// Any is marked both XmlText and XmlAnyElement, so it gathers the loose text and every other
    /// child element inside SignatureMethod, in document order, as XmlNode instances.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    [XmlRoot("SignatureMethod", Namespace = "http://www.w3.org/2000/09/xmldsig#", IsNullable = false)]
    [SuppressMessage("Performance", "CA1819:Properties should not return arrays", Justification = "We don't realy need to change this for the moment")]
    public class SignatureMethodType
    {
        /// <StatementCoverageIntentional/>
        [XmlElement(DataType = "integer")]
        public string HMACOutputLength { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlText]
        [XmlAnyElement]
        public XmlNode[] Any { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlAttribute(DataType = "anyURI")]
        public string Algorithm { get; set; }
    }

    /// <summary>
    /// Maps one Reference. Transforms is written as a Transforms element that wraps one Transform
    /// element per entry. DigestMethod follows it. DigestValue holds the raw digest bytes, decoded
    /// from the base64 element text on reading and encoded back to base64 on writing. Id, URI and
    /// Type are attributes; URI and Type are typed as anyURI.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    [XmlRoot("Reference", Namespace = "http://www.w3.org/2000/09/xmldsig#", IsNullable = false)]
    [SuppressMessage("Performance", "CA1819:Properties should not return arrays", Justification = "We don't realy need to change this for the moment")]
    public class ReferenceType
    {
        /// <StatementCoverageIntentional/>
        [XmlArrayItem("Transform", IsNullable = false)]
        public TransformType[] Transforms { get; set; }

        /// <StatementCoverageIntentional/>
        public DigestMethodType DigestMethod { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlElement(DataType = "base64Binary")]
        public byte[] DigestValue { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlAttribute(DataType = "ID")]
        public string Id { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlAttribute(DataType = "anyURI")]
        public string URI { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlAttribute(DataType = "anyURI")]
        public string Type { get; set; }
    }

    /// <summary>
    /// Maps one Transform. Items takes each XPath child element as a string and any other child
    /// element as an XmlElement, through XmlAnyElement. Loose text between those children lands in
    /// Text. The algorithm URI is an attribute.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    [XmlRoot("Transform", Namespace = "http://www.w3.org/2000/09/xmldsig#", IsNullable = false)]
    [SuppressMessage("Performance", "CA1819:Properties should not return arrays", Justification = "We don't realy need to change this for the moment")]
    public class TransformType
    {
        /// <StatementCoverageIntentional/>
        [XmlAnyElement]
        [XmlElement("XPath", typeof(string))]
        public object[] Items { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlText]
        public string[] Text { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlAttribute(DataType = "anyURI")]
        public string Algorithm { get; set; }
    }

    /// <summary>
    /// Maps SignatureValue, whose element text is the base64 form of the signature bytes. Value
    /// holds those bytes decoded, and on output they are written back as base64 text. Id is an
    /// optional attribute of XML type ID.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    [XmlRoot("SignatureValue", Namespace = "http://www.w3.org/2000/09/xmldsig#", IsNullable = false)]
    [SuppressMessage("Performance", "CA1819:Properties should not return arrays", Justification = "We don't realy need to change this for the moment")]
    public class SignatureValueType
    {
        /// <StatementCoverageIntentional/>
        [XmlAttribute(DataType = "ID")]
        public string Id { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlText(DataType = "base64Binary")]
        public byte[] Value { get; set; }
    }

    /// <summary>
    /// Maps KeyInfo, a mixed sequence of key hints. Items holds the children in document order,
    /// each typed by its element name: KeyName and MgmtData as strings, KeyValue, PGPData,
    /// RetrievalMethod, SPKIData and X509Data as their classes, and any other element as
    /// XmlElement. ItemsElementName is not itself XML; at the same index it records which element
    /// each entry came from. KeyName and MgmtData share the string type, so only that entry tells
    /// them apart, and the two arrays must line up index by index when serializing. Text keeps the
    /// loose text.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    [XmlRoot("KeyInfo", Namespace = "http://www.w3.org/2000/09/xmldsig#", IsNullable = false)]
    [SuppressMessage("Performance", "CA1819:Properties should not return arrays", Justification = "We don't realy need to change this for the moment")]
    public class KeyInfoType
    {
        /// <StatementCoverageIntentional/>
        [XmlAnyElement]
        [XmlElement("KeyName", typeof(string))]
        [XmlElement("KeyValue", typeof(KeyValueType))]
        [XmlElement("MgmtData", typeof(string))]
        [XmlElement("PGPData", typeof(PGPDataType))]
        [XmlElement("RetrievalMethod", typeof(RetrievalMethodType))]
        [XmlElement("SPKIData", typeof(SPKIDataType))]
        [XmlElement("X509Data", typeof(X509DataType))]
        [XmlChoiceIdentifier("ItemsElementName")]
        public object[] Items { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlElement("ItemsElementName")]
        [XmlIgnore]
        public ItemsChoiceType2[] ItemsElementName { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlText]
        public string[] Text { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlAttribute(DataType = "ID")]
        public string Id { get; set; }
    }

    /// <summary>
    /// Maps KeyValue. Item is a DSAKeyValueType or an RSAKeyValueType for those two elements, or an
    /// XmlElement for a key element of any other name. Text collects the text around it.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    [XmlRoot("KeyValue", Namespace = "http://www.w3.org/2000/09/xmldsig#", IsNullable = false)]
    [SuppressMessage("Performance", "CA1819:Properties should not return arrays", Justification = "We don't realy need to change this for the moment")]
    public class KeyValueType
    {
        /// <StatementCoverageIntentional/>
        [XmlAnyElement]
        [XmlElement("DSAKeyValue", typeof(DSAKeyValueType))]
        [XmlElement("RSAKeyValue", typeof(RSAKeyValueType))]
        public object Item { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlText]
        public string[] Text { get; set; }
    }

    /// <summary>
    /// Maps an RSA public key. Modulus and Exponent are held as raw bytes after base64 decoding.
    /// For example, the common exponent 65537 is the bytes 01 00 01, which appear in the XML as
    /// AQAB.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    [XmlRoot("RSAKeyValue", Namespace = "http://www.w3.org/2000/09/xmldsig#", IsNullable = false)]
    [SuppressMessage("Performance", "CA1819:Properties should not return arrays", Justification = "We don't realy need to change this for the moment")]
    public class RSAKeyValueType
    {
        /// <StatementCoverageIntentional/>
        [XmlElement(DataType = "base64Binary")]
        public byte[] Modulus { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlElement(DataType = "base64Binary")]
        public byte[] Exponent { get; set; }
    }

    /// <summary>
    /// Maps PGPData. PGPKeyID and PGPKeyPacket both arrive as byte arrays after base64 decoding, so
    /// Items alone cannot tell them apart. At the same index, ItemsElementName holds which of the
    /// two each entry is, or marks another element, which is kept as an XmlElement. Fill both
    /// arrays in step before serializing.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    [XmlRoot("PGPData", Namespace = "http://www.w3.org/2000/09/xmldsig#", IsNullable = false)]
    [SuppressMessage("Performance", "CA1819:Properties should not return arrays", Justification = "We don't realy need to change this for the moment")]
    public class PGPDataType
    {
        /// <StatementCoverageIntentional/>
        [XmlAnyElement]
        [XmlElement("PGPKeyID", typeof(byte[]), DataType = "base64Binary")]
        [XmlElement("PGPKeyPacket", typeof(byte[]), DataType = "base64Binary")]
        [XmlChoiceIdentifier("ItemsElementName")]
        public object[] Items { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlElement("ItemsElementName")]
        [XmlIgnore]
        public ItemsChoiceType1[] ItemsElementName { get; set; }
    }

    /// <summary>
    /// Maps SPKIData. Each SPKISexp element becomes one decoded byte array in SPKISexp, repeated
    /// with no wrapper. Any keeps a single extra element of some other name.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    [XmlRoot("SPKIData", Namespace = "http://www.w3.org/2000/09/xmldsig#", IsNullable = false)]
    [SuppressMessage("Performance", "CA1819:Properties should not return arrays", Justification = "We don't realy need to change this for the moment")]
    public class SPKIDataType
    {
        /// <StatementCoverageIntentional/>
        [XmlElement("SPKISexp", DataType = "base64Binary")]
        public byte[][] SPKISexp { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlAnyElement]
        public XmlElement Any { get; set; }
    }

    /// <summary>
    /// Maps RetrievalMethod. Transforms is written as a Transforms element that wraps one Transform
    /// element per entry, as in ReferenceType. URI and Type are anyURI attributes.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    [XmlRoot("RetrievalMethod", Namespace = "http://www.w3.org/2000/09/xmldsig#", IsNullable = false)]
    [SuppressMessage("Performance", "CA1819:Properties should not return arrays", Justification = "We don't realy need to change this for the moment")]
    public class RetrievalMethodType
    {
        /// <StatementCoverageIntentional/>
        [XmlArrayItem("Transform", IsNullable = false)]
        public TransformType[] Transforms { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlAttribute(DataType = "anyURI")]
        public string URI { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlAttribute(DataType = "anyURI")]
        public string Type { get; set; }
    }

    /// <summary>
    /// Maps one Object element, whose content is free. Any keeps its text and child elements as
    /// XmlNode instances in document order. Id, MimeType and Encoding are attributes; Encoding is
    /// typed as a URI, while MimeType is a plain string.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    [XmlRoot("Object", Namespace = "http://www.w3.org/2000/09/xmldsig#", IsNullable = false)]
    [SuppressMessage("Performance", "CA1819:Properties should not return arrays", Justification = "We don't realy need to change this for the moment")]
    public class ObjectType
    {
        /// <StatementCoverageIntentional/>
        [XmlText]
        [XmlAnyElement]
        public XmlNode[] Any { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlAttribute(DataType = "ID")]
        public string Id { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlAttribute]
        public string MimeType { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlAttribute(DataType = "anyURI")]
        public string Encoding { get; set; }
    }
}
