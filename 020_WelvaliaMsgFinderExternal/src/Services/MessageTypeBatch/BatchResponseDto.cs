/*
 * Wraps an array of message type DTOs as the XML batch response.
 */
using System.Xml.Serialization;
using Welvalia.MsgFinder.External.Services;

namespace Welvalia.MsgFinder.External.Services.MessageTypeBatch
{
    [XmlType("messagecodebatchresponse")]
    public class BatchResponseDto
    {
        public BatchResponseDto(MessageTypeDto[] batch)
        {
            Batch = batch;
        }

        /// <summary>
        /// Parameterless constructor needed by XmlSerializer.
        /// </summary>
        public BatchResponseDto()
        {
        }

        /// <summary>
        /// Without a wrapper element, each item appears directly as a repeated messagecode element.
        /// </summary>
        [XmlElement("messagecode")]
        public MessageTypeDto[] Batch { get; set; }
    }
}
