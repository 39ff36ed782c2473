namespace Welvalia.Pams.License.Client
{
    /// <summary>
    /// Internal interface of <see cref="ILicenseFileClientServiceBootstrapper"/> which exposes the methods which are only
    /// needed by the 'Propper' PAMS Client.  
    /// </summary>
    public interface ILicenseFileClientServiceBootstrapperInternal : ILicenseFileClientServiceBootstrapper
    {
        /// <summary>
        /// Verify if the requested rights has been granted for the user.
        /// Internal version needed for the ClientApp.
        /// 
        /// NOTE! CheckIsIdentityAuthenticated must be called and the method must return true before using this method!
        /// CheckIsIdentityAuthenticated() is not called within the method.
        /// </summary>
        bool IsRightGranted(string[] application, string contextLiuid, string right);
    }
}
