using System.Xml.Serialization;

namespace Welvalia.MsgFinder.External.Services.MessageTypeBatch
{
    /// <summary>
    /// 	<para>
    /// 	Represents data transfer object marked for linked tips and when serialized 
    /// 	into XML provides element outline for batch API object model.
    /// 	</para>
    /// </summary>
    public class LinkedTipDto
    {
        /// <summary>
        /// Element names here set the XML shape returned by the batch API, so renaming them changes
        /// the public contract.
        /// </summary>
        [XmlElement("id")]
        public int Id { get; set; }

        [XmlElement("text")]
        public TipTextDto TipText { get; set; }

        [XmlElement("liuid")]
        public string Liuid { get; set; }

        [XmlElement("component")]
        public string Component { get; set; }

        [XmlElement("priority")]
        public int Priority { get; set; }

        /// <summary>
        /// The tip type is sent as a string, not as a flag value.
        /// </summary>
        [XmlElement("type")]
        public string TipType { get; set; }
    }
}
