/*
 * Creates a resources reader service configured with the supplied ILiuipValidatorFactory.
 */
using Welvalia.Identity.Contracts;

namespace Welvalia.Pams.License.Client.Services.Contracts
{
    public interface IResourcesReaderServiceFactory
    {
        IResourcesReaderService Create(ILiuipValidatorFactory liuipValidatorFactory);
    }
}
