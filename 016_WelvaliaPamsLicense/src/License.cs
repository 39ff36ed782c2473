/*
 * One granted license: a product, its domains and a validity window whose bounds are written as
 * XML dates, so the time of day is dropped; GrantedUntilSpecified decides whether the end date is
 * written at all.
 */
namespace Welvalia.Pams.License
{
	using System;
	using System.Collections.Generic;
    using System.CodeDom.Compiler;
	using System.Xml.Serialization;
	
	[Serializable]
	[XmlType(TypeName = "LicenseType")]
	public class License
    {
		/// <StatementCoverageIntentional/>
		public License()
		{
			// Created here because the serializer adds Domain entries to this get-only list.
			this.Domains = new List<Domain>();
		}

		/// <StatementCoverageIntentional/>
		[XmlArrayItem("Domain")]
		[XmlArray(Order = 2)]
		public List<Domain> Domains { get; }

		/// <StatementCoverageIntentional/>
		[XmlElement(DataType = "date", Order = 3)]
		public DateTime GrantedFrom { get; set; }

		/// <StatementCoverageIntentional/>
		[XmlElement(DataType = "date", Order = 4)]
		public DateTime GrantedUntil { get; set; }

		/// <StatementCoverageIntentional/>
		[XmlIgnore]
		public bool GrantedUntilSpecified { get; set; }

		/// <StatementCoverageIntentional/>
		[XmlElement(Order = 1)]
		public Product Product { get; set; }
	}
}
