/*
 * Builds a resource provider from an authentication strategy and a resources reader, both
 * annotated as required non-null arguments.
 */
using JetBrains.Annotations;
using Welvalia.Pams.License.Client.AuthenticationStrategies;

namespace Welvalia.Pams.License.Client.Services.Contracts
{
    public interface IResourceProviderServiceFactory
    {
        IResourceProviderService Create([NotNull] IAuthenticationStrategy authenticationStrategy, [NotNull]IResourcesReaderService resourcesReaderService);
    }
}
