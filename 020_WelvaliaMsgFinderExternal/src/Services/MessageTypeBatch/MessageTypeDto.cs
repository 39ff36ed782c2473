/*
 * Describes the XML shape of one message code in the batch response. The service fills the id,
 * codes, names, SPN and FMI from the database row. MessageText stays null when no text exists in
 * the requested languages. LinkedLiuids and LinkedComponents are set only when taxonomy is
 * requested, and LinkedTips only when tips are requested.
 */
using System.Xml.Serialization;

namespace Welvalia.MsgFinder.External.Services.MessageTypeBatch
{
    [XmlType("messagecode")]
    public class MessageTypeDto
    {
        [XmlElement("id")]
        public int Id { get; set; }

        [XmlElement("dec")]
        public string DecCode { get; set; }

        [XmlElement("hex")]
        public string HexCode { get; set; }

        [XmlElement("define_name")]
        public string DefineName { get; set; }

        [XmlElement("spn")]
        public string Spn { get; set; }
        
        [XmlElement("fmi")]
        public string Fmi { get; set; }
       
        [XmlElement("groupname")]
        public string GroupName { get; set; }

        [XmlElement("subgroupname")]
        public string SubgroupName { get; set; }

        [XmlElement("text")]
        public MessageTextDto MessageText { get; set; }

        [XmlArray("liuids")]
        [XmlArrayItem("liuid")]
        public string[] LinkedLiuids { get; set; } // full path(s)

        [XmlArray("components")]
        [XmlArrayItem("component")]
        public string[] LinkedComponents { get; set; } // full path(s)

        [XmlElement("hastips")]
        public bool HasLinkedTips { get; set; }

        [XmlArray("tips")]
        [XmlArrayItem("tip")]
        public LinkedTipDto[] LinkedTips { get; set; }
    }
}
