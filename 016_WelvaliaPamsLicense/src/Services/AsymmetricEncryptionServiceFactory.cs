using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using Welvalia.Pams.License.Factories.Contracts;
using Welvalia.Pams.License.Services.Contracts;
using PostSharp.Patterns.Diagnostics;

namespace Welvalia.Pams.License.Services
{
    [GeneratedCode("DeveloperInTheFlow.FactoryGenerator", "1.0")]
    [DebuggerNonUserCode]
    public class AsymmetricEncryptionServiceFactory : IAsymmetricEncryptionServiceFactory
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AsymmetricEncryptionServiceFactory"/> class.
        /// </summary>
        /// <param name="rsaCryptoServiceProviderFactory">rsaCryptoServiceProviderFactory</param>
        [Log(AttributePriority = 2)]
        public AsymmetricEncryptionServiceFactory(Func<IRsaCryptoServiceProviderFactory> rsaCryptoServiceProviderFactory)
        {
            this.rsaCryptoServiceProviderFactory = rsaCryptoServiceProviderFactory;
        }

        private readonly Func<IRsaCryptoServiceProviderFactory> rsaCryptoServiceProviderFactory;

        /// <summary>
        /// Creates this instance.
        /// </summary>
        /// <returns>The resolved instance</returns>
        public Services.Contracts.IAsymmetricEncryptionService Create()
        {
            return new AsymmetricEncryptionService(rsaCryptoServiceProviderFactory.Invoke());
        }
    }
}
