/*
 * Builds a 200 application/xml ContentResult from an XDocument by serializing it as indented UTF-8
 * text that keeps the XML declaration.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Microsoft.AspNetCore.Mvc;

namespace Welvalia.MsgFinder.External.Utility
{
    public class ContentResultFactory : IContentResultFactory
    {
        public ContentResult CreateXmlContentResult(XDocument document)
        {
            return new ContentResult
            {
                Content = ToUtf8String(document),
                ContentType = "application/xml",
                StatusCode = 200
            };
        }

        private string ToUtf8String(XDocument document)
        {
            var settings = new XmlWriterSettings
            {
                OmitXmlDeclaration = false,
                Indent = true,
                Encoding = Encoding.UTF8
            };

            // Writing to a byte stream rather than a StringWriter lets the declaration report
            // UTF-8 instead of UTF-16.
            using (var memoryStream = new MemoryStream())
            using (var writer = XmlWriter.Create(memoryStream, settings))
            {
                document.Save(writer);
                // Flush moves buffered output into the stream, so ToArray does not return a
                // truncated document.
                writer.Flush();

                return Encoding.UTF8.GetString(memoryStream.ToArray());
            }
        }
    }
}
