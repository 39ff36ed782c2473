using System.Xml.Serialization;

namespace Welvalia.MsgFinder.External.Services.MessageTypeBatch
{
    /// <summary>
    /// 	<para>
    /// 	Defines an API request for obtaining a batch of message types who's entities 
    /// 	are resolved within a possible set of languages and optionaly aggregated to include tips.
    /// 	</para>
    /// </summary>
    [XmlRoot("messagecodebatchrequest")]
    public class BatchRequestDto
    {
        /// <summary>
        /// 	<para>
        /// 	Gets or sets a collection of requests for resolving message 
        /// 	types by a numeric code and some data.
        /// 	</para>
        /// </summary>
        [XmlArray("messagecodes")]
        [XmlArrayItem("messagecode")]
        public MessageTypeRequestDto[] MessageTypes { get; set; }

        /// <summary>
        /// 	<para>
        /// 	Gets or sets an array of language values that are used to resolve message types and tips.
        ///     If this collection is empty the library should return all available languages.
        /// 	</para>
        /// </summary>
        [XmlArray("languages")]
        [XmlArrayItem("language")]
        public string[] Languages { get; set; }

        /// <summary>
        /// 	<para>
        /// 	Gets or sets a value indicating whether to the batch result should contain a taxonomy tree with existing relations between 
        /// 	contained message types and tips. This is useful when parent relations between Domain, Group, Category, Item and Code are 
        /// 	required without relying on 2 or more indivudal message types fetched through a batch request.
        /// 	</para>
        /// </summary>
        [XmlElement("includetaxonomy")]
        public bool IncludeTaxonomy { get; set; }

        /// <summary>
        /// 	<para>
        /// 	Gets a value indicating whether batched message types should outer join with message tips.
        /// 	</para>
        /// </summary>
        [XmlElement("includetips")]
        public bool IncludeTips { get; set; }

        /// <summary>
        /// 	<para>
        /// 	Gets or sets a flag enumeration used to determine what tips to return depending on their 
        /// 	intended use (i.e. what tip type to return). This property is ignored if <see cref="IncludeTips"/> is false.
        /// 	</para>
        /// </summary>
        [XmlElement("tipfilter")]
        public TipFilterDto TipFilter { get; set; }
    }
}
