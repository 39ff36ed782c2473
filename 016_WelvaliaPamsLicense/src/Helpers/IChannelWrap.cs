/*
 * Declares a disposable holder that exposes a service proxy, and a factory that builds such
 * holders from a settable ChannelFactory and X509 certificate.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;

using JetBrains.Annotations;

namespace Welvalia.Pams.License.Helpers
{
  public interface IChannelWrap<out TService> : IDisposable
  {
    TService Service { get; }
  }

  public interface IChannelWrapFactory<TService>
  {
    [PublicAPI]
    X509Certificate2 Certificate { get; set; }

    [PublicAPI]
    ChannelFactory<TService> ServiceFactory { get; set; }

    IChannelWrap<TService> CreateChannel();
  }
}
