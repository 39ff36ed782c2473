/*
 * Serializable form of the XML-DSig DigestMethod element, holding the algorithm URI as an
 * attribute; Any collects the text and child elements inside it, so parameters the class does not
 * model survive a read and write.
 */
namespace Welvalia.Pams.License.XmlDigSig
{
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics.CodeAnalysis;
    using System.Xml;
    using System.Xml.Serialization;
    
    [Serializable]
    [XmlType(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    [XmlRoot("DigestMethod", Namespace = "http://www.w3.org/2000/09/xmldsig#", IsNullable = false)]
    [SuppressMessage("Performance", "CA1819:Properties should not return arrays", Justification = "We don't realy need to change this for the moment")]
    public class DigestMethodType
    {
        /// <StatementCoverageIntentional/>
        [XmlAttribute(DataType = "anyURI")]
        public string Algorithm { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlText]
        [XmlAnyElement]
        public XmlNode[] Any { get; set; }
    }
}
