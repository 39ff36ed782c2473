namespace Welvalia.Pams.License.Client.Services.Contracts
{
    /// <summary>
    /// Internal interface which allows ClientApp to call Internal API. We do not want to expose these methods.
    /// </summary>
    public interface ILicenseFileClientServiceInternal : ILicenseFileClientService
    {
        /// <summary>
        /// Verify if the requested rights has been granted for the user. 
        /// Internal implementation which allows specifing the Application names in order to check for the right in all of lower level applications.
        /// E.g "X&Y&Z" - Right X&Y&Z  
        /// E.g "X" - Right X
        ///
        /// NOTE! CheckIsIdentityAuthenticated must be called and the method must return true before usage this method!
        /// CheckIsIdentityAuthenticated() is not called within the method.
        /// </summary>
        bool IsRightGranted(string[] application, string contextLiuid, string right);
    }
}
