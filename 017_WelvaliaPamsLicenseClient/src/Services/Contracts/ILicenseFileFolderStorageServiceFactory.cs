/*
 * Creates a license file storage service for the given storage location folder.
 */
namespace Welvalia.Pams.License.Client.Services.Contracts
{
    public interface ILicenseFileFolderStorageServiceFactory
    {
        ILicenseFileStorageService Create(string storageLocationFolder);
    }
}
