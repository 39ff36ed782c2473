/*
 * Identifies which license a web service should return: the license owner and the application it
 * is for.
 */
using Welvalia.Identity;
using PostSharp.Patterns.Contracts;

namespace Welvalia.Pams.License.Client.Repositories
{
    public class LicenseFileWebServiceIdentifier
    {
        public LicenseFileWebServiceIdentifier([NotNull] IdentityBase licenseOwner, [NotNull] LiuipIdentity application)
        {
            this.LicenseOwner = licenseOwner;
            this.Application = application;
        }

        public LiuipIdentity Application { get; }

        public IdentityBase LicenseOwner { get; }
    }
}
