/*
 * Creates a LicenseFileFolderStorageService for a given folder, reusing the repository, path and
 * file wrappers, notification service, filename generator and directory service that it receives
 * once in its constructor. The one part built per call is the mappings persistence service, made
 * by its own factory for that folder. Each returned storage service therefore has its own
 * persistence service and loads its own mapping list when it is constructed.
 */
using Welvalia.Contracts.UserInterface;
using Welvalia.Pams.License.Client.Repositories;
using Welvalia.Pams.License.Client.Services.Contracts;
using SystemInterface.IO;

namespace Welvalia.Pams.License.Client.Services
{
    public class LicenseFileFolderStorageServiceFactory : ILicenseFileFolderStorageServiceFactory
    {
        private readonly IFile fileWrap;
        private readonly IForceDirectoryPresenceService forceDirectoryPresenceService;
        private readonly IIdentitiesToFilenameMappingsPersistenceServiceFactory identitiesToFilenameMappingsPersistenceServiceFactory;
        private readonly ILicenseFileFilenameGenerator licenseFileFilenameGenerator;
        private readonly ILicenseFileDiskFileRepository licenseFileRepository;
        private readonly IPath pathWrap;
        private readonly IUserNotificationService userNotificationService;

        public LicenseFileFolderStorageServiceFactory(ILicenseFileDiskFileRepository licenseFileRepository,
                                      IPath pathWrap,
                                      IIdentitiesToFilenameMappingsPersistenceServiceFactory identitiesToFilenameMappingsPersistenceServiceFactory,
                                      IUserNotificationService userNotificationService,
                                      ILicenseFileFilenameGenerator licenseFileFilenameGenerator,
                                      IFile fileWrap,
                                      IForceDirectoryPresenceService forceDirectoryPresenceService)
        {
            this.licenseFileRepository = licenseFileRepository;
            this.pathWrap = pathWrap;
            this.identitiesToFilenameMappingsPersistenceServiceFactory = identitiesToFilenameMappingsPersistenceServiceFactory;
            this.userNotificationService = userNotificationService;
            this.licenseFileFilenameGenerator = licenseFileFilenameGenerator;
            this.fileWrap = fileWrap;
            this.forceDirectoryPresenceService = forceDirectoryPresenceService;
        }

        /// <summary>
        /// Every call builds a new service, and that service ensures the folder exists and reads
        /// the mappings in its constructor. Two services created for the same folder each hold a
        /// separate in-memory mapping list.
        /// </summary>
        public ILicenseFileStorageService Create(string storageLocationFolder)
        {
            // The persistence factory is called while the arguments are evaluated, so its Create
            // runs for storageLocationFolder before the service constructor makes sure that folder
            // exists.
            return new LicenseFileFolderStorageService(storageLocationFolder,
                                                       licenseFileRepository,
                                                       identitiesToFilenameMappingsPersistenceServiceFactory.Create(storageLocationFolder),
                                                       pathWrap,
                                                       userNotificationService,
                                                       licenseFileFilenameGenerator,
                                                       fileWrap,
                                                       forceDirectoryPresenceService);
        }
    }
}
