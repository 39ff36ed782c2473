using System.Xml.Serialization;

namespace Welvalia.MsgFinder.External.Services.MessageTypeBatch
{
    /// <summary>
    /// 	<para>
    /// 	Encapsulates non-primitive <c>MessageTextEntity.ActivationText</c> and <c>MessageTextEntity.DeactivationText</c> 
    /// 	properties and when serialized into XML provides element outline for batch API object model.
    /// 	</para>
    /// </summary>
    public class MessageTextDto
    {
        /// <summary>
        /// The activation and deactivation texts are kept as child elements of the same language
        /// entry.
        /// </summary>
        [XmlElement("activation")]
        public string ActivationText { get; set; }

        [XmlElement("deactivation")]
        public string DeactivationText { get; set; }

        /// <summary>
        /// Language is an attribute on the text element, so each localized activation and
        /// deactivation pair is told apart by it.
        /// </summary>
        [XmlAttribute("language")]
        public string Language { get; set; }
    }
}
