/*
 * Registers the license library's services in a Unity container, at most once per container
 * instance, by remembering each container it has seen in a static list.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Welvalia.Cryptography.Services;
using Welvalia.Cryptography.SignatureVerification;
using Welvalia.Pams.License.Services;
using Welvalia.Pams.License.Services.Contracts;
using Unity;
using Unity.Lifetime;

namespace Welvalia.Pams.License
{
    public static class BootStrapper
    {
        private static readonly List<IUnityContainer> UnityContainers = new List<IUnityContainer>();

        public static void BuildContainer([CanBeNull]IUnityContainer container)
        {
            // A container already in the list returns immediately, so repeated calls do not
            // register again; a null argument is added to the list too, so later null calls also
            // stop here.
            if (UnityContainers.Contains(container))
            {
                return;
            }

            if (container != null)
            {
                container.RegisterType<IWelvaliaCertificateAuthenticationService, WelvaliaCertificateAuthenticationService>(new TransientLifetimeManager());
                container.RegisterType<ICertificateChainProviderService, CertificateChainProviderService>(new TransientLifetimeManager());
                // Signature verification uses a container-controlled lifetime, so each container
                // hands out one shared instance; the other three registrations give a new instance
                // on every resolve.
                container.RegisterType<ISignatureVerificationService, SignatureVerificationService>(new ContainerControlledLifetimeManager());
                container.RegisterType<IXmlSerializationService, XmlSerializationService>(new TransientLifetimeManager());
            }

            UnityContainers.Add(container);
        }
    }
}
