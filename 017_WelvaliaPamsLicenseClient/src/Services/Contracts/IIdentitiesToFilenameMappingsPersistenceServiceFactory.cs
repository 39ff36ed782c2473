/*
 * Creates a mappings persistence service bound to the given storage path.
 */
namespace Welvalia.Pams.License.Client.Services.Contracts
{
    public interface IIdentitiesToFilenameMappingsPersistenceServiceFactory
    {
        IIdentitiesToFilenameMappingsPersistenceService Create(string storagePath);
    }
}
