/*
 * Serializable form of the XML-DSig DSAKeyValue element. Each property maps to a child element of
 * the same name whose content is base64 text decoded to a byte array. A property left null is
 * omitted when writing, so any subset of the values can be present. Renaming a property changes
 * the element name in the XML, so signature elements that use the existing names would no longer
 * be read into it.
 */
namespace Welvalia.Pams.License.XmlDigSig
{
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics.CodeAnalysis;
    using System.Xml.Serialization;
    
    [Serializable]
    [XmlType(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    [XmlRoot("DSAKeyValue", Namespace = "http://www.w3.org/2000/09/xmldsig#", IsNullable = false)]
    [SuppressMessage("Performance", "CA1819:Properties should not return arrays", Justification = "We don't realy need to change this for the moment")]
    public class DSAKeyValueType
    {
        /// <StatementCoverageIntentional/>
        [XmlElement(DataType = "base64Binary")]
        public byte[] G { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlElement(DataType = "base64Binary")]
        public byte[] J { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlElement(DataType = "base64Binary")]
        public byte[] P { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlElement(DataType = "base64Binary")]
        public byte[] PgenCounter { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlElement(DataType = "base64Binary")]
        public byte[] Q { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlElement(DataType = "base64Binary")]
        public byte[] Seed { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlElement(DataType = "base64Binary")]
        public byte[] Y { get; set; }
    }
}
