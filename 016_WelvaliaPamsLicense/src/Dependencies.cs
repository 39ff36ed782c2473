/*
 * Holds the applications another application depends on; since each entry is a full Application
 * with its own Dependencies, the structure can nest to any depth.
 */
namespace Welvalia.Pams.License
{
    using System;
    using JetBrains.Annotations;
    using System.CodeDom.Compiler;
	using System.Collections.Generic;
	using System.ComponentModel.DataAnnotations;
	using System.Xml.Serialization;
    
    [Serializable]
    [XmlType(TypeName = "DependenciesType")]
    public class Dependencies
    {
        /// <StatementCoverageIntentional/>
        public Dependencies()
        {
            this.Applications = new List<Application>();
        }

        /// <StatementCoverageIntentional/>
        [XmlArrayItem("Application")]
        public List<Application> Applications {get;}
    }
}
