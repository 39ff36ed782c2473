/*
 * One requested message code, matched by group name, subgroup name, and a decimal or "0x"-prefixed
 * hex code.
 */
using System.Xml.Serialization;

namespace Welvalia.MsgFinder.External.Services.MessageTypeBatch
{
    public class MessageTypeRequestDto
    {
        [XmlElement("groupname")]
        public string GroupName { get; set; }

        [XmlElement("subgroupname")]
        public string SubgroupName { get; set; }

        [XmlElement("code")]
        public string Code { get; set; }
    }
}
