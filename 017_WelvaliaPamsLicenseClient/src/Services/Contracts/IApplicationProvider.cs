namespace Welvalia.Pams.License.Client.Services.Contracts
{
    /// <summary>
    /// Resolves a requested application path to the entry the license actually defines, falling
    /// back to the parent when a child is missing.
    /// </summary>
    public interface IApplicationProvider
    {
        /// <summary>
        /// Gets the application given by string array path with respect to the application defined
        /// by license file. Example:
        /// application defined in license is e.g "X".
        /// Then:
        /// - Requested application path 'X' will be returned as 'X' since this is defined in the license file.
        /// - Requested application path 'X&Y' will be returned as 'X' since it is not defined in license file. This is mainly
        /// usage when license files defines multiple licenses containing '&' - example 'X'and 'X&Y'. Then requesting 'X&Y'
        /// can be replaced by just 'X'. Hence no need in requesting 'X&Y'
        /// </summary>
        /// <param name="licenseFile">License file containing applications</param>
        /// <param name="application">Requested application name</param>
        /// <returns></returns>
        Application GetApplication(ILicenseFile licenseFile, string[] application);
    }
}
