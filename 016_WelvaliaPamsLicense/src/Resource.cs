/*
 * Named block of base64 data with a second byte array, InitilializationVector. Because this is a
 * struct, an element read from a List<Resource> is a copy, so any edit has to be written back into
 * the list.
 */
namespace Welvalia.Pams.License
{
	using System;
    using System.CodeDom.Compiler;
    using System.Xml.Serialization;
	
	[Serializable]
	[XmlType(TypeName = "ResourceType")]
	public struct Resource
    {
        /// <StatementCoverageIntentional/>
        [XmlElement(typeof(byte[]), DataType = "base64Binary", Order = 1)]
        public byte[] Data { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlElement(typeof(byte[]), DataType = "base64Binary", Order = 3)]
        public byte[] InitilializationVector { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlElement(Order = 2)]
        public string Name { get; set; }
    }
}
