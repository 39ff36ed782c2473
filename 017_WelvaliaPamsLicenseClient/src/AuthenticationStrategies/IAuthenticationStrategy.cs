/*
 * Disposable authentication strategy contract: checks identity authenticity, exposes a
 * certificate, and asynchronously yields a symmetric key.
 */
using System;
using System.Threading.Tasks;
using JetBrains.Annotations;
using SystemInterface.Security.Certificate;

namespace Welvalia.Pams.License.Client.AuthenticationStrategies
{
    public interface IAuthenticationStrategy : IDisposable
    {
        bool CheckIdentityAuthenticity();
        IX509Certificate GetCertificate();
        Task<byte[]> GetSymmetricKeyAsync();
    }
}
