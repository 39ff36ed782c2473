/*
 * Produces ISymmetricEncryptionService instances for callers that get implementations through a
 * factory.
 */
namespace Welvalia.Pams.License.Services.Contracts
{
  public interface ISymmetricEncryptionServiceFactory
  {
    ISymmetricEncryptionService Create();
  }
}
