using JetBrains.Annotations;

namespace Welvalia.Pams.License.Client.Services.Contracts
{
    /// <summary>
    /// License files are located through the file owner and license owner mapping; an unknown pair
    /// returns no file.
    /// </summary>
    public interface ILicenseFileStorageService
    {
        /// <summary>
        /// Retrieve a license file, if any, from the computer, based on the file owner & the license owner guids.
        /// </summary>
        ILicenseFile GetLicenseFile([NotNull] IdentityBase fileOwner, [NotNull] IdentityBase licenseOwner);

        /// <summary>
        /// Importing given license file to the CurrentUser Local Storage, in the Pams folder.
        /// Note: The license file will not be overwritten by this method.
        /// </summary>
        /// <param name="fileToImport">Instance of <see cref="ILicenseFile"/></param>
        void ImportLicenseFile(ILicenseFile fileToImport);
    }
}
