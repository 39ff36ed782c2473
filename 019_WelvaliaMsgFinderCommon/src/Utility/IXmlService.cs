using System.Xml.Linq;

namespace Welvalia.MsgFinder.Common.Utility
{
    /// <summary>
    /// Defines set of common method for processing xml.
    /// </summary>
    public interface IXmlService
    {
        /// <summary>
        /// XML declaration info for all xml outputs.
        /// </summary>
        XDeclaration Declaration { get; set; }

        /// <summary>
        /// Return an xml link node.
        /// </summary>
        /// <param name="rel">Link relation.</param>
        /// <param name="href">Link relation uri.</param>
        /// <returns>
        /// An atom:link node containing the specified relation and uri.
        /// </returns>
        XElement GetLink(string rel, string href);
    }
}
