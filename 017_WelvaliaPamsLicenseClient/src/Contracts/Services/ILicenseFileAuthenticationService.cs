using SystemInterface.IO;

namespace Welvalia.Pams.License.Client.Contracts.Services
{
    /// <summary>
    /// Tells whether a license file is authentic: its signature verifies and was made with a vendor certificate.
    /// </summary>
    public interface ILicenseFileAuthenticationService
    {
        bool VerifyAuthenticity(string licenseFilePath);

        bool VerifyAuthenticity(IStream licenseFileStream);
    }
}
