/*
 * Processes a LicenseFile passed by ref, so an implementation may replace the caller's instance.
 */
namespace Welvalia.Pams.License
{
  public interface ILicenseFileProcessor
  {
    void ProcessLicenseFile(ref LicenseFile licenseFile);
  }
}
