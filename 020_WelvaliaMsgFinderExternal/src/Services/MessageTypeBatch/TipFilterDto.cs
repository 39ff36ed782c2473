/*
 * Narrows the returned tips by tip type code and by a liuid or component path; setting both paths
 * is rejected.
 */
using System.Xml.Serialization;

namespace Welvalia.MsgFinder.External.Services.MessageTypeBatch
{
    public class TipFilterDto
    {
        [XmlArray("tiptypes")]
        [XmlArrayItem("tiptype")]
        public string[] TipTypes { get; set; }

        [XmlElement("liuid")]
        public string Liuid { get; set; }

        [XmlElement("component")]
        public string Component { get; set; }
    }
}
