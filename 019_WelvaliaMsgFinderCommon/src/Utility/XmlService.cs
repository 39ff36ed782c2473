/*
 * Builds XML link elements that carry rel and href attributes, and holds the declaration used for
 * generated documents.
 */
using System.Xml.Linq;

namespace Welvalia.MsgFinder.Common.Utility
{
    public class XmlService : IXmlService
    {
        public XElement GetLink(string rel, string href)
        {
            var linkElement = new XElement("link");
            // SetAttributeValue with a null value removes the attribute, so a null rel or href
            // leaves it out.
            linkElement.SetAttributeValue("rel", rel);
            linkElement.SetAttributeValue("href", href);
            return linkElement;
        }

        /// <summary>
        /// Defaults to version 1.0, UTF-8 and standalone "yes", and a caller can replace it.
        /// </summary>
        public XDeclaration Declaration { get; set; } = new XDeclaration("1.0", "UTF-8", "yes");
    }
}
