/*
 * Declares how the controller turns an XDocument into its ContentResult response.
 */
using System.Xml.Linq;
using Microsoft.AspNetCore.Mvc;

namespace Welvalia.MsgFinder.External.Utility
{
    public interface IContentResultFactory
    {
        ContentResult CreateXmlContentResult(XDocument document);
    }
}
