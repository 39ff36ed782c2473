/*
 * A tip's text, written as element content, with its language name as an attribute.
 */
using System.Xml.Serialization;

namespace Welvalia.MsgFinder.External.Services.MessageTypeBatch
{
    public class TipTextDto
    {
        [XmlText]
        public string Text { get; set; }

        [XmlAttribute("language")]
        public string Language { get; set; }
    }
}
