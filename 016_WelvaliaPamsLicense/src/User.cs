/*
 * License participant, used for the file owner and the license owner in LicenseFile. It holds an
 * Id kept as text, a carrier name written only when LicenseCarrierNameSpecified is true, a type, a
 * customer and a list of identities. Each identity is written as a LiuipIdentity or
 * CertificateIdentity element, as the XmlArrayItem attributes list.
 */
namespace Welvalia.Pams.License
{
    using System;
    using System.Collections.Generic;
    using JetBrains.Annotations;
    using System.CodeDom.Compiler;
	using System.ComponentModel.DataAnnotations;
	using System.Xml.Serialization;
    
    [Serializable]
    [XmlType(TypeName = "UserType")]
    public class User
    {
        /// <StatementCoverageIntentional/>
        public User()
        {
            // Required because Identities is get-only and the serializer fills it through Add.
            this.Identities = new List<IdentityBase>();
        }

        /// <StatementCoverageIntentional/>
        [XmlElement(Order = 4)]
        public Customer Customer { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlIgnore]
        public int Id
        {
            // Parsing happens on every read, so a missing or non-numeric IdString throws here.
            get { return int.Parse(this.IdString); }
            set { this.IdString = value.ToString(System.Globalization.CultureInfo.InvariantCulture); }
        }

        /// <StatementCoverageIntentional/>
        [XmlElement("Id", DataType = "positiveInteger", Order = 1)]
        public string IdString { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlArrayItem(typeof(LiuipIdentity), IsNullable = false)]
        [XmlArrayItem(typeof(CertificateIdentity), IsNullable = false)]
        [XmlArray(Order = 5)]
        public List<IdentityBase> Identities { get; }

        /// <StatementCoverageIntentional/>
        [XmlElement(Order = 2)]
        public string LicenseCarrierName { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlIgnore]
        public bool LicenseCarrierNameSpecified { get; set; }

        /// <StatementCoverageIntentional/>
        [XmlElement(Order = 3)]
        public string Type { get; set; }
    }
}
