using Welvalia.Pams.License.Client;
using Welvalia.Pams.License.Client.AuthenticationStrategies;
using Welvalia.Pams.License.Client.Services.Contracts;

namespace Welvalia.Pams.License.Client.Services
{
    [System.CodeDom.Compiler.GeneratedCode("DeveloperInTheFlow.FactoryGenerator", "1.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    public class RightsProviderFactory : IRightsProviderFactory
    {
        public IRightsProvider Create(ILicenseFile licenseFile, IAuthenticationStrategy authenticationStrategy, string applicationName, ISecuredEntitiesReaderService securedEntitiesReaderService)
        {
            var value = new RightsProvider(licenseFile, authenticationStrategy, applicationName, securedEntitiesReaderService);
            
            return value;
        }
    }
}
