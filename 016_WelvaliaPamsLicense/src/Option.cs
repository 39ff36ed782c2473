/*
 * Serializable licensed option with an Id kept as text, a name, and string lists of secured
 * entities and resources, written in that order. Both lists are created in the constructor because
 * their setters are private and the serializer adds into the existing instances.
 */
namespace Welvalia.Pams.License
{
	using System;
	using System.Collections.Generic;
    using System.CodeDom.Compiler;
	using System.Xml.Serialization;
	using JetBrains.Annotations;
	
	[Serializable]
	[XmlType(TypeName = "OptionType")]
	public class Option
	{
		/// <StatementCoverageIntentional/>
		public Option()
		{
			this.SecuredEntities = new List<string>();
			this.Resources = new List<string>();
		}

		/// <StatementCoverageIntentional/>
		[XmlIgnore]
		public int Id
		{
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
		[XmlArrayItem("Resource")]
		[XmlArray(Order = 4)]
		public List<string> Resources { get; private set; }

		/// <StatementCoverageIntentional/>
		[XmlArray(Order = 3)]
		[XmlArrayItem("SecuredEntity")]
		public List<string> SecuredEntities { get; private set; }

		/// <StatementCoverageIntentional/>
		public bool ShouldSerializeResources()
		{
			// The serializer reads this by naming convention and leaves an empty Resources list
			// out of the XML.
			return this.Resources.Count > 0;
		}
	}
}
