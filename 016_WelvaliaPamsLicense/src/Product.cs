/*
 * Identifies a product and the option it refers to by number; the option id is stored as text for
 * the XML and exposed as an int.
 */
namespace Welvalia.Pams.License
{
    using System;
    using System.CodeDom.Compiler;
    using System.Xml.Serialization;
    
    [Serializable]
    [XmlType(TypeName = "ProductType")]
    public class Product
    {
        /// <StatementCoverageIntentional/>
        public string Identifier { get; set; }

        /// <StatementCoverageIntentional/>
        public string Name { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlIgnore]
        public int OptionId
        {
            get { return int.Parse(this.OptionIdString); }
            set { this.OptionIdString = value.ToString(System.Globalization.CultureInfo.InvariantCulture); }
        }

        /// <StatementCoverageIntentional/>
        [XmlIgnore]
        public Option Option
        {
            // Write-only shortcut that copies an option's Id: an option whose IdString is "7"
            // leaves OptionIdString as "7"; a null option or an unparsable id throws.
            set { this.OptionId = value.Id; }
        }

        /// <StatementCoverageIntentional/>
        [XmlElement("OptionId", DataType = "integer")]
        public string OptionIdString { get; set; }
    }
}
