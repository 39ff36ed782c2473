/*
 * Turns a possibly relative folder into an absolute path and creates that directory if it does not
 * exist yet, going through the injected path and directory wrappers.
 */
using System;
using SystemInterface.IO;
using Welvalia.Pams.License.Client.Services.Contracts;

namespace Welvalia.Pams.License.Client.Services
{
    public class ForceDirectoryPresenceService : IForceDirectoryPresenceService
    {
        private readonly IDirectory directoryWrap;
        private readonly IPath pathWrap;

        public ForceDirectoryPresenceService(IPath pathWrap,  IDirectory directoryWrap)
        {
            this.pathWrap = pathWrap;
            this.directoryWrap = directoryWrap;
        }

        public String CreateNonExistingDirectory(String storageLocationFolder)
        {
            // A relative input is resolved against the process's current directory, and the
            // resolved path is returned rather than the input.
            String directory = this.pathWrap.GetFullPath(storageLocationFolder);
            if (!this.directoryWrap.Exists(directory)) 
            {
                this.directoryWrap.CreateDirectory(directory);
            }

            return directory;
        }
    }
}
