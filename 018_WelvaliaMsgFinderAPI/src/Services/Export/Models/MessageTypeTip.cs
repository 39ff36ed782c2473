/*
 * Links a message type to a tip with a priority and copies the type's code and group names. The
 * link can optionally be narrowed to a Liuid and a component, each given by id and full path.
 */
using System;

namespace Welvalia.MsgFinder.API.Services.Export.Models
{
    public class MessageTypeTip
    {
        public int Id { get; set; }
        public DateTime ModifiedAt { get; set; }
        public string ModifiedBy { get; set; }
        public int MessageTypeId { get; set; }
        public string MessageGroupName { get; set; }
        public string MessageSubgroupName { get; set; }
        public long Code { get; set; }
        public string CodeAsHexString { get; set; }
        public int TipId { get; set; }
        public byte Priority { get; set; }
        public int? LiuidId { get; set; }
        public string LiuidFullPath { get; set; }
        public int? ComponentId { get; set; }
        public string ComponentFullPath { get; set; }
    }
}
