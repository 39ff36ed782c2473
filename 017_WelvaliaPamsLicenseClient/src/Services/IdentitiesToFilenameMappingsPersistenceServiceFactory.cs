/*
 * Builds persistence services for identity-to-filename mappings. Each service is bound to a
 * storage path given per call, and all of them share the factory's XML serializer and file-system
 * wrappers.
 */
using Welvalia.Pams.License.Services.Contracts;
using Welvalia.Pams.License.Client.Services.Contracts;
using SystemInterface.IO;
using SystemWrapper.IO;

namespace Welvalia.Pams.License.Client.Services
{
    internal class IdentitiesToFilenameMappingsPersistenceServiceFactory : IIdentitiesToFilenameMappingsPersistenceServiceFactory
    {
        private readonly IFile fileWrap;
        private readonly IPath pathWrap;
        private readonly IXmlSerializationService xmlSerializationService;

        /// <summary>
        /// Falls back to the concrete PathWrap and FileWrap, so callers only have to supply the
        /// serializer.
        /// </summary>
        public IdentitiesToFilenameMappingsPersistenceServiceFactory(IXmlSerializationService xmlSerializationService)
            : this(xmlSerializationService, new PathWrap(), new FileWrap())
        {
        }

        public IdentitiesToFilenameMappingsPersistenceServiceFactory(IXmlSerializationService xmlSerializationService,
                                                                     IPath pathWrap, IFile fileWrap)
        {
            this.xmlSerializationService = xmlSerializationService;
            this.fileWrap = fileWrap;
            this.pathWrap = pathWrap;
        }

        /// <summary>
        /// Each call returns a new service instance. Services created with different storage paths
        /// still share the same wrappers and serializer.
        /// </summary>
        public IIdentitiesToFilenameMappingsPersistenceService Create(string storagePath)
        {
            return new IdentitiesToFilenameMappingsPersistenceService(storagePath, pathWrap, fileWrap,
                xmlSerializationService);
        }
    }
}
