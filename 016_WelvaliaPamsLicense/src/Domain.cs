/*
 * Named domain definition inside a license; the Order values write Name before Definition although
 * Definition is declared first.
 */
namespace Welvalia.Pams.License
{
    using System;
    using System.CodeDom.Compiler;
    using System.Xml.Serialization;
    
    [Serializable]
    [XmlType(TypeName = "DomainType")]
    public class Domain
    {
        /// <StatementCoverageIntentional/>
        [XmlElement(Order = 2)]
        public string Definition { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlElement(Order = 1)]
        public string Name { get; set; }
    }
}
