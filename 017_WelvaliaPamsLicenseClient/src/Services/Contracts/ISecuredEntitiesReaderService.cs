/*
 * Lists, as strings, the secured entities authorized in a license file for the given applications
 * and connection context.
 */
using System.Collections.Generic;

namespace Welvalia.Pams.License.Client.Services.Contracts
{
    public interface ISecuredEntitiesReaderService
    {
        IEnumerable<string> GetAuthorizedSecuredEntities(string[] applications, string connectionContext, ILicenseFile licenseFile);
    }
}
