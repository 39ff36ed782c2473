/*
 * Models one licensed application for XML serialization: an Id kept as text, a name, and the
 * resource, option and license lists plus nested dependencies, written in the element order set by
 * each Order value. The constructor creates the three lists because the serializer fills get-only
 * and private-set collections by adding to the existing instance rather than assigning a new one.
 */
namespace Welvalia.Pams.License
{
	using System;
	using System.Collections.Generic;
	using System.Xml.Serialization;
	using System.CodeDom.Compiler;
	using JetBrains.Annotations;
	using System.ComponentModel.DataAnnotations;
	using System.Xml.Schema;
	
	[Serializable]
	[XmlType(TypeName = "ApplicationType")]
	[CustomValidation(typeof(Validation.ApplicationValidation), (nameof(Validation.ApplicationValidation.ValidateApplication)))]
	public class Application
	{
        /// <StatementCoverageIntentional/>
        public Application()
        {
            this.Licenses = new List<License>();
            this.Options = new List<Option>();
            this.Resources = new List<Resource>();
        }

        /// <StatementCoverageIntentional/>
		[XmlElement(Order = 6)]
		public Dependencies Dependencies { get; set; }

		/// <StatementCoverageIntentional/>
        [XmlIgnore]
		public int Id
		{
			// The getter parses the serialized text, so reading Id while IdString is null or holds
			// non-numeric text throws; setting Id = 42 stores "42" using invariant formatting.
			get { return int.Parse(this.IdString); }
			set { this.IdString = value.ToString(System.Globalization.CultureInfo.InvariantCulture); }
		}

		/// <StatementCoverageIntentional/>
		[XmlElement("Id", DataType = "positiveInteger", Order = 1)]
		public string IdString { get; set; }

		/// <StatementCoverageIntentional/>
		[XmlArrayItem("License")]
		[XmlArray(Order = 5)]
		public List<License> Licenses { get; }

		/// <StatementCoverageIntentional/>
		[XmlElement(Order = 2)]
		public string Name { get; set; }

		/// <StatementCoverageIntentional/>
		[XmlArrayItem("Option")]
		[XmlArray(Order = 4)]
		public List<Option> Options { get; }

		/// <StatementCoverageIntentional/>
		[XmlArrayItem("Resource")]
		[XmlArray(Order = 3)]
		public List<Resource> Resources { get; private set; }

        /// <StatementCoverageIntentional/>
        public bool ShouldSerializeResources()
        {
            // The serializer calls this by naming convention: when the list is empty, the
            // Resources element is left out of the XML entirely.
            return this.Resources.Count > 0; 
        }
	}
}
