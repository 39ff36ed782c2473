using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using PostSharp.Patterns.Diagnostics;

namespace Welvalia.Pams.License.Helpers
{
    /// <summary>
    /// A channel wrap factory.
    /// Implements the <see cref="Welvalia.Pams.License.Helpers.IChannelWrapFactory{TService}" />
    /// </summary>
    /// <seealso cref="Welvalia.Pams.License.Helpers.IChannelWrapFactory{TService}" />
    public class ChannelWrapFactory<TService> : IChannelWrapFactory<TService>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelWrapFactory{TService}"/> class.
        /// </summary>
        /// <param name="endpointConfigurationName">Name of the endpoint configuration.</param>
        [Log(AttributePriority = 2)]
        public ChannelWrapFactory(string endpointConfigurationName)
        {
            this.endpointConfigurationName = endpointConfigurationName;
        }

        private readonly string endpointConfigurationName;

        /// <summary>
        /// Gets or sets the certificate.
        /// </summary>
        /// <value>
        /// The certificate.
        /// </value>
        public X509Certificate2 Certificate { get; set; }

        /// <summary>
        /// Gets or sets the service factory.
        /// </summary>
        /// <value>
        /// The service factory.
        /// </value>
        public ChannelFactory<TService> ServiceFactory { get; set; }

        /// <summary>
        /// Creates the channel.
        /// </summary>
        /// <returns></returns>
        public IChannelWrap<TService> CreateChannel()
        {
            // The factory is built from the named endpoint configuration only on the first call
            // and then reused, so a factory assigned beforehand is never replaced.
            if (ServiceFactory == null) ServiceFactory = new ChannelFactory<TService>(endpointConfigurationName);

            // The certificate is written onto the shared factory's credentials on every call, so
            // changing Certificate affects all later channels; a null certificate leaves any
            // earlier one in place.
            if (Certificate != null) ServiceFactory.Endpoint.Behaviors.Find<System.ServiceModel.Description.ClientCredentials>().ClientCertificate.Certificate = Certificate;

            // Each call opens a fresh client channel from the same factory and wraps it for the
            // caller.
            return new ChannelWrap<TService>((IClientChannel)ServiceFactory.CreateChannel());
        }
    }
}
