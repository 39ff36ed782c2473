/*
 * Creates a secured entities reader service configured with the supplied ILiuipValidatorFactory.
 */
using Welvalia.Identity.Contracts;

namespace Welvalia.Pams.License.Client.Services.Contracts
{
    public interface ISecuredEntitiesReaderServiceFactory
    {
        ISecuredEntitiesReaderService Create(ILiuipValidatorFactory liuipValidatorFactory);
    }
}
