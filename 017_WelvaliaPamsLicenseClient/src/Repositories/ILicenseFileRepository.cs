namespace Welvalia.Pams.License.Client.Repositories
{
    /// <summary>
    /// Provides a license file
    /// </summary>
    /// <typeparam name="T">type of an identifier used to get access to the license.</typeparam>
    public interface ILicenseFileRepository<in T>
    {
        /// <summary>
        /// Get the license file
        /// </summary>
        /// <param name="identifier">Identifier which selects license file to get</param>
        /// <returns>License file</returns>
        ILicenseFile Get(T identifier);
    }
}
