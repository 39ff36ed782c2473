// This file has been generated code by FactoryGenerator.
using System;
using Welvalia.Pams.License.Client.AuthenticationStrategies;
using Welvalia.Pams.License.Client.Services.Contracts;
using Welvalia.Pams.License.Services.Contracts;

namespace Welvalia.Pams.License.Client.Services
{
    [System.CodeDom.Compiler.GeneratedCode("DeveloperInTheFlow.FactoryGenerator", "1.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    public class ResourceProviderServiceFactory : IResourceProviderServiceFactory
    {
        [JetBrains.Annotations.NotNull]
        private readonly Func<ISymmetricEncryptionService> symmetricEncryptionService;

        public ResourceProviderServiceFactory([JetBrains.Annotations.NotNull] Func<ISymmetricEncryptionService> symmetricEncryptionService)
        {
            this.symmetricEncryptionService = symmetricEncryptionService;
        }

        [JetBrains.Annotations.NotNull]
        public IResourceProviderService Create([JetBrains.Annotations.NotNull] IAuthenticationStrategy authenticationStrategy, [JetBrains.Annotations.NotNull] IResourcesReaderService resourcesReaderService)
        {
            return new ResourceProviderService(authenticationStrategy, resourcesReaderService, symmetricEncryptionService());
        }
    }
}
