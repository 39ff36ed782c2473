/*
 * Produces IAsymmetricEncryptionService instances, so callers obtain implementations without
 * constructing them.
 */
namespace Welvalia.Pams.License.Services.Contracts
{
  public interface IAsymmetricEncryptionServiceFactory
  {
    IAsymmetricEncryptionService Create();
  }
}
