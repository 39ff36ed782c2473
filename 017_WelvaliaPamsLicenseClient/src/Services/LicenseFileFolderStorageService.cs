/*
 * Stores license files in one folder and tracks them with an in-memory list of mappings, each
 * pairing a file-owner identity and a license-owner identity with a filename. The persistence
 * service loads this list once at construction and reads, edits and saves it. Lookup turns an
 * identity pair into a full path, checks that the file exists, loads it, and checks its integrity
 * before its data validity. Import points every file-owner and license-owner identity combination
 * at one new filename, replacing older mappings. It saves the mappings, then writes the file, and
 * saves the earlier snapshot back if the write fails. Only then does it delete the replaced files.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using JetBrains.Annotations;
using Welvalia.Contracts.UserInterface;
using Welvalia.Pams.License.Client.Exceptions;
using Welvalia.Pams.License.Client.Properties;
using Welvalia.Pams.License.Client.Repositories;
using Welvalia.Pams.License.Client.Services.Contracts;
using Welvalia.Pams.License.Exceptions;
using SystemInterface.IO;

namespace Welvalia.Pams.License.Client.Services
{
    public class LicenseFileFolderStorageService : ILicenseFileStorageService
    {
        private readonly IFile fileWrap;
        /// <summary>
        /// Shared working copy of the mappings; every lookup and edit passes this list to the
        /// persistence service rather than reading from disk again.
        /// </summary>
        private readonly IList<IIdentitiesToFilenameMapping> identitiesToFilenameMappingList;
        private readonly IIdentitiesToFilenameMappingsPersistenceService identitiesToFilenameMappingsPersistenceService;
        private readonly ILicenseFileFilenameGenerator licenseFileFilenameGenerator;
        private readonly ILicenseFileDiskFileRepository licenseFileRepository;
        private readonly IPath pathWrap;
        private readonly string storagePath;
        private readonly IUserNotificationService userNotificationService;

        public LicenseFileFolderStorageService(string storageLocationFolder,
            ILicenseFileDiskFileRepository licenseFileRepository,
            IIdentitiesToFilenameMappingsPersistenceService identitiesToFilenameMappingsPersistenceService,
            IPath pathWrap,
            IUserNotificationService userNotificationService,
            ILicenseFileFilenameGenerator licenseFileFilenameGenerator,
            IFile fileWrap,
            IForceDirectoryPresenceService forceDirectoryPresenceService)
        {
            // The folder is ensured before anything else, and storagePath keeps whatever path that
            // service returns as the base for every combined file path.
            storagePath = forceDirectoryPresenceService.CreateNonExistingDirectory(storageLocationFolder);

            this.licenseFileRepository = licenseFileRepository;
            this.identitiesToFilenameMappingsPersistenceService = identitiesToFilenameMappingsPersistenceService;
            this.pathWrap = pathWrap;
            this.userNotificationService = userNotificationService;
            this.licenseFileFilenameGenerator = licenseFileFilenameGenerator;
            this.fileWrap = fileWrap;

            identitiesToFilenameMappingList = this.identitiesToFilenameMappingsPersistenceService.GetMappings();
        }

        public virtual ILicenseFile GetLicenseFile(IdentityBase fileOwner, [CanBeNull] IdentityBase licenseOwner)
        {
            // Despite its name, this holds the full path built from storagePath and the mapped
            // filename, not the mapping itself.
            var matchingMapping = GetLicenseFilePathByIdentities(fileOwner, licenseOwner);

            if (!fileWrap.Exists(matchingMapping))
            {
                throw new NoMatchingLicenseFileException("No license file matching the specified fileOwner-licenseOwner pair were found.");
            }

            // BuildLicenseFile throws on bad structure, so data validity is only checked for files
            // that pass integrity.
            var licenseFile = BuildLicenseFile(matchingMapping);

            if (!licenseFile.IsDataValid())
            {
                throw new LicenseFileInvalidDataException("License file is not valid. Possible reason is that it is expired.");
            }
            return licenseFile;
        }

        public virtual void ImportLicenseFile(ILicenseFile fileToImport)
        {
            // Invalid data only prompts the user and returns; no mapping or file is touched and no
            // exception is thrown.
            if (!fileToImport.IsDataValid())
            {
                userNotificationService.PromptUserAboutError(Translations.InvalidLicenseMessage, NotificationButton.OK);
                return;
            }

            // One filename is shared by all identity combinations written below.
            string destinationFile = licenseFileFilenameGenerator.GetUniqueFilename();

            var authenticatingUser = fileToImport.LicenseOwner;
            List<IdentityBase> newFileOwnerIdentities = fileToImport.FileOwner.Identities;

            // A null license owner becomes a single null entry so the inner loop still runs once
            // per file-owner identity, mapping it to a null license owner. For example, 2
            // file-owner identities and 3 license-owner identities give 6 mappings, all to the
            // same file.
            List<IdentityBase> newLicenseOwnerIdentities = authenticatingUser != null
                                                               ? authenticatingUser.Identities
                                                               : new List<IdentityBase> { null };

            // A snapshot of the mappings taken before any change, so they can be saved back if
            // writing the file fails.
            var currentIdentitiesToFilenameMappingList = identitiesToFilenameMappingList.ToArray();
            List<string> filesToDelete = new List<string>();

            foreach (IdentityBase newFileOwnerIdentity in newFileOwnerIdentities)
            {
                foreach (IdentityBase newLicenseOwnerIdentity in newLicenseOwnerIdentities)
                {
                    // Static Equals lets a null license owner match mappings stored with a null
                    // license owner.
                    var currentMappings = identitiesToFilenameMappingList.Where(o => Equals(o.FileOwner, newFileOwnerIdentity) && Equals(o.LicenseOwner, newLicenseOwnerIdentity)).ToList();
                    // Removes every mapping that shares a filename with a matched one, so all
                    // other identity pairs that pointed to a replaced file go with it.
                    DeleteMappings(currentMappings);
                    // Replaced files are only queued here; they are deleted after the new file is
                    // written, so a failed import does not lose them.
                    filesToDelete.AddRange(currentMappings.Select(x => x.Filename));

                    identitiesToFilenameMappingsPersistenceService.AddMapping(identitiesToFilenameMappingList,
                                                                      newFileOwnerIdentity, newLicenseOwnerIdentity, destinationFile);
                }
            }

            try
            {
                // If saving fails, the new file has not been written and no old file has been
                // deleted yet.
                identitiesToFilenameMappingsPersistenceService.PersistMappings(identitiesToFilenameMappingList);
            }
            catch (Exception ex)
            {
                throw new CorruptedLicenseFileStorageException("The License files store is corrupted. Please contact the maintenance service for guidance.", ex);
            }

            try
            {
                identitiesToFilenameMappingsPersistenceService.WriteLicenseFile(fileToImport, destinationFile, true);
            }
            catch (Exception ex)
            {
                // Rollback saves the snapshot; if that also fails, the thrown exception wraps the
                // rollback error, otherwise it wraps the original write error.
                try
                {
                    identitiesToFilenameMappingsPersistenceService.PersistMappings(currentIdentitiesToFilenameMappingList);
                }
                catch (Exception ex2)
                {
                    throw new CorruptedLicenseFileStorageException("The License files store is corrupted. Please contact the maintenance service for guidance.", ex2);
                }

                throw new CorruptedLicenseFileStorageException("The License files store is corrupted. Please contact the maintenance service for guidance.", ex);
            }

            // Distinct is needed because several removed mappings can name the same file. Delete
            // errors are swallowed because the mappings and new file are already saved by this
            // point.
            foreach (var file in filesToDelete.Distinct())
            {
                try
                {
                    identitiesToFilenameMappingsPersistenceService.DeleteLicenseFile(file);
                }
                catch
                {
                }
            }
        }

        protected internal ILicenseFile BuildLicenseFile(string filePath)
        {
            // The path must be absolute; a relative one makes the Uri constructor throw before the
            // repository is called.
            var fileUri = new Uri(filePath, UriKind.Absolute);
            ILicenseFile licenseFile = null;

            bool isIntegrityValid;

            try
            {
                licenseFile = licenseFileRepository.Get(fileUri);
                isIntegrityValid = licenseFile.IsIntegrityValid();
            }
            catch (XmlException)
            {
                // XML parse errors from loading or checking are reported as an integrity failure;
                // any other exception propagates unchanged.
                isIntegrityValid = false;
            }

            if (!isIntegrityValid)
            {
                throw new LicenseFileInvalidIntegrityException("The structure of the license file is not valid.");
            }

            return licenseFile;
        }

        private void DeleteMappings(IEnumerable<IIdentitiesToFilenameMapping> deletedMappings)
        {
            // The matches are copied with ToList before any removal, so the shared list is not
            // enumerated while DeleteMapping changes it.
            var mappingsToDelete = deletedMappings.SelectMany(deletedMapping => identitiesToFilenameMappingList.Where(mapping => mapping.Filename == deletedMapping.Filename)).ToList();

            foreach (var mappingToDelete in mappingsToDelete)
            {
                identitiesToFilenameMappingsPersistenceService.DeleteMapping(identitiesToFilenameMappingList, mappingToDelete.FileOwner, mappingToDelete.LicenseOwner);
            }
        }

        private string GetLicenseFilePathByIdentities(IdentityBase fileOwner, [CanBeNull] IdentityBase licenseOwner)
        {
            IIdentitiesToFilenameMapping matchingMapping = identitiesToFilenameMappingsPersistenceService.GetMapping(identitiesToFilenameMappingList, fileOwner, licenseOwner);
            return pathWrap.Combine(storagePath, matchingMapping.Filename);
        }
    }
}
