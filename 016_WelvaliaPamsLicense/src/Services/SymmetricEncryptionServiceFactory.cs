using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using JetBrains.Annotations;
using Welvalia.Pams.License.Factories.Contracts;
using Welvalia.Pams.License.Services.Contracts;


namespace Welvalia.Pams.License.Services
{
    /// <summary>
    /// Factory for SymmetricEncryptionService
    /// </summary>
    [GeneratedCode("DeveloperInTheFlow.FactoryGenerator", "1.0")]
    [DebuggerNonUserCode]
    public class SymmetricEncryptionServiceFactory : ISymmetricEncryptionServiceFactory
    {
        private readonly Func< IAesFactory> aesFactory;
                      
        public  SymmetricEncryptionServiceFactory(
            [NotNull] Func<IAesFactory > aesFactory
        ) {
            this.aesFactory = aesFactory;
        }

        public ISymmetricEncryptionService Create()
        {
              return new SymmetricEncryptionService(this.aesFactory());
        }
    }
}
