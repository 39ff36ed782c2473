/*
 * Creates a storage location folder that does not yet exist and returns a string.
 */
namespace Welvalia.Pams.License.Client.Services.Contracts
{
    public interface IForceDirectoryPresenceService
    {
        string CreateNonExistingDirectory(string storageLocationFolder);
    }
}
