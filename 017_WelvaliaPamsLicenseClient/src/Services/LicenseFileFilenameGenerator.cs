/*
 * Builds a fresh license file name from a new GUID in its 32-digit "N" form, with no hyphens, plus
 * an .xml extension.
 */
using System;
using Welvalia.Pams.License.Client.Services.Contracts;

namespace Welvalia.Pams.License.Client.Services
{
    public class LicenseFileFilenameGenerator : ILicenseFileFilenameGenerator
    {
        public string GetUniqueFilename()
        {
            var newGuid = Guid.NewGuid().ToString("N");
            return String.Format("{0}.xml", newGuid);
        }
    }
}
