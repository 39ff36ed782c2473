/*
 * Serializable customer record with an Id kept as text, a name and a short name, written in that
 * element order.
 */
namespace Welvalia.Pams.License
{
    using System;
    using System.CodeDom.Compiler;
    using System.Xml.Serialization;
    
    [Serializable]
    [XmlType(TypeName = "CustomerType")]
    public class Customer
    {
        /// <StatementCoverageIntentional/>
        [XmlIgnore]
        public int Id
        {
            // IdString is parsed on every read, so a null or non-numeric IdString makes this
            // getter throw; the setter writes invariant digits.
            get { return int.Parse(this.IdString); }
            set { this.IdString = value.ToString(System.Globalization.CultureInfo.InvariantCulture); }
        }

        /// <StatementCoverageIntentional/>
        [XmlElement("Id", DataType = "positiveInteger", Order = 1)]
        public string IdString { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlElement(Order = 2)]
        public string Name { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlElement(Order = 3)]
        public string ShortName { get; set; }

    }
}
