/*
 * Reads and writes objects as XML with XmlSerializer over a wrapped stream, refusing DTDs on read
 * and turning invalid input into a SerializationException.
 */
using JetBrains.Annotations;
using Welvalia.Contracts.Attribute;
using Welvalia.Pams.License.Services.Contracts;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;
using SystemInterface.IO;

namespace Welvalia.Pams.License.Services
{
    /// <inheritdoc />
    [RegisterAsPerCall(typeof(IXmlSerializationService))]
    public class XmlSerializationService : IXmlSerializationService
    {
        /// <inheritdoc />
        public T Deserialize<[UsedImplicitly] T>([NotNull] IStream stream)
        {
            try
            {
                var serializer = new XmlSerializer(typeof(T));
                var reader = new XmlTextReader(stream.StreamInstance)
                {
                    // Restrict XML ENTITIES and DTD's (XXE - XML eXternal Entity Injection Securitiy guidelines)
                    DtdProcessing = DtdProcessing.Prohibit
                };

                // XmlSerializer reports malformed XML, a prohibited DTD or a root element that
                // does not match T as an InvalidOperationException, which is caught below.
                return (T)serializer.Deserialize(reader);
            }
            catch (InvalidOperationException e)
            {
                throw new SerializationException("Stream does not contain a valid object to deserialize.", e);
            }
        }

        /// <inheritdoc />
        [ExcludeFromCodeCoverage]
        public void Serialize<[UsedImplicitly] T>([NotNull] IStream streamWrap, [NotNull] T licenseFile, [CanBeNull] string serializerNamespace = null)
        {
            // Uses the runtime type rather than T, so a derived object is written with all of its
            // own members; a null object throws at GetType.
            var serializer = new XmlSerializer(licenseFile.GetType());
            // Mapping the empty prefix to the given namespace, or to empty when none is given,
            // keeps the default xsi and xsd declarations off the root element.
            serializer.Serialize(streamWrap.StreamInstance, licenseFile, new XmlSerializerNamespaces(new[] { new XmlQualifiedName(string.Empty, serializerNamespace ?? string.Empty) }));
        }

        [ExcludeFromCodeCoverage]
        public void LegacySerialize<[UsedImplicitly] T>([NotNull] IStream streamWrap, [NotNull] T licenseFile)
        {
            // Without a namespace list, the default xsi and xsd declarations are written.
            new XmlSerializer(licenseFile.GetType()).Serialize(streamWrap.StreamInstance, licenseFile);
        }
    }
}
