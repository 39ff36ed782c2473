/*
 * Produces a filename string that is meant to be unique for each call.
 */
namespace Welvalia.Pams.License.Client.Services.Contracts
{
    public interface ILicenseFileFilenameGenerator
    {
        string GetUniqueFilename();
    }
}
