using System.Collections.Generic;
using JetBrains.Annotations;

namespace Welvalia.Pams.License.Client.Services.Contracts
{
    /// <summary>
    /// Maps a pair of file owner and license owner identities to the generated filename that stores
    /// their license file.
    /// </summary>
    public interface IIdentitiesToFilenameMappingsPersistenceService
    {
        /// <summary>
        /// Return the IDMaps. The backing storage for the maps is a XML file located in the user folder.
        /// If the file doesn't exist we create and return an empty list to take into account the use case
        /// where no license file has been imported by the user.
        /// </summary>
        IList<IIdentitiesToFilenameMapping> GetMappings();
        
        /// <summary>
        /// Writes the full list to storage, replacing what was stored before, so pass every mapping
        /// and not only the new ones.
        /// </summary>
        void PersistMappings([NotNull] IEnumerable<IIdentitiesToFilenameMapping> mappings);

        /// <summary>
        /// Add a new mapping.
        /// </summary>
        /// <param name="mappings">The list of currently used mappings</param>
        /// <param name="fileOwner">The identity of the identity used to open the file</param>
        /// <param name="licenseOwner">The identity of the identity for which the file was created, be it the alleged identity which is issuing the license request or someone else.</param>
        /// <param name="filename">The file's filename (random GUID generated). Stored </param>
        /// <returns>The mapping's unique ID</returns>
        string AddMapping(IList<IIdentitiesToFilenameMapping> mappings, IdentityBase fileOwner, IdentityBase licenseOwner, string filename);

        /// <summary>
        /// Finds the mapping for the exact owner pair; the same file owner with a different license
        /// owner is a separate entry.
        /// </summary>
        IIdentitiesToFilenameMapping GetMapping(IEnumerable<IIdentitiesToFilenameMapping> mappings, IdentityBase fileOwner, IdentityBase licenseOwner);

        /// <summary>
        /// Deletes the mapping with the given filename.
        /// </summary>
        void DeleteMapping(IList<IIdentitiesToFilenameMapping> mappings, IdentityBase fileOwner, IdentityBase licenseOwner);

        /// <summary>
        /// Existing files are kept unless overwriteIfExists is true, which matches the no-overwrite
        /// rule of ImportLicenseFile.
        /// </summary>
        void WriteLicenseFile(ILicenseFile licenseFile, string filename, bool overwriteIfExists = false);

        /// <summary>
        /// Takes a full path, unlike WriteLicenseFile, which takes the mapped filename.
        /// </summary>
        void DeleteLicenseFile(string filePath);
    }
}
