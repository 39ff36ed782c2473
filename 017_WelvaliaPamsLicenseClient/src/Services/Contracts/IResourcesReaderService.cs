/*
 * Reads the resources matching a name from a license file for the given applications and
 * connection context; the context and the file must be non-null.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Unity.Lifetime;

namespace Welvalia.Pams.License.Client.Services.Contracts
{
    public interface IResourcesReaderService
    {
        IEnumerable<Resource> GetResource(string[] applications, [NotNull] string connectionContext, [NotNull] ILicenseFile licenseFile, string resourceName);
    }
}
