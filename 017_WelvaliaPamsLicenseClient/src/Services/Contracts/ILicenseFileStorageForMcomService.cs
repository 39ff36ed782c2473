namespace Welvalia.Pams.License.Client.Services.Contracts
{
    /// <summary>
    /// Mcom storage keys the file by identities in the form CN='somecn', not by the usual identity
    /// form.
    /// </summary>
    public interface ILicenseFileStorageForMcomService
    {
        /// <summary>
        /// Saving license for the Mcom needs < fileowner> and < licenseOwner> in form: CN='somecn'
        /// </summary>
        /// <param name="fileToImport"></param>
        void SaveLicenseFileForMcom(ILicenseFile fileToImport);
    }
}
