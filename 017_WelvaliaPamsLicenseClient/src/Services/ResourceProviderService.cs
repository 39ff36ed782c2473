/*
 * Checks whether a named resource of one application is licensed for a connection context, and
 * decrypts it. Both public methods query the injected resources reader with a one-element
 * application array. A resource is available only when there is exactly one match. Decryption
 * takes that single match, requests the symmetric key from the authentication strategy, and
 * decrypts the resource data with the resource's initialization vector.
 */
using Welvalia.Pams.License.Client.AuthenticationStrategies;
using Welvalia.Pams.License.Client.Services.Contracts;
using Welvalia.Pams.License.Services.Contracts;
using SystemInterface.Attributes;
using System.Linq;
using System.Threading.Tasks;

namespace Welvalia.Pams.License.Client.Services
{
	/// <summary>
	///     Provides methods to check resource availability and decrypt resources.
	/// </summary>
	[GenerateFactory(typeof(IResourceProviderServiceFactory))]
	public partial class ResourceProviderService : IResourceProviderService
	{
		private readonly IAuthenticationStrategy authenticationStrategy;

		private readonly IResourcesReaderService resourcesReaderService;

		private readonly ISymmetricEncryptionService symmetricEncryptionService;

		/// <inheritdoc />
		public async Task<byte[]> DecryptResourceAsync( ILicenseFile licenseFile
			, string applicationName
			, string resourceName
			, string contextLiuid )
		{
			// Single throws on zero or several matches, so a resource that IsResourceAvailable
			// reports as unavailable cannot be decrypted here.
			var primary = GetEncryptedResource( licenseFile
				, applicationName
				, resourceName
				, contextLiuid
			);

			// The key is requested only after the lookup has found exactly one resource.
			var secret = await authenticationStrategy.GetSymmetricKeyAsync()
				.ConfigureAwait( false );

			return await symmetricEncryptionService.DecryptDataAsync( primary.Data
					, secret
					, primary.InitilializationVector
				)
				.ConfigureAwait( false );
		}

		/// <inheritdoc />
		public bool IsResourceAvailable( ILicenseFile licenseFile
			, string applicationName
			, string resourceName
			, string contextLiuid )
		{
			// Two resources with the same name give a count of 2, so duplicates are reported as
			// unavailable.
			return resourcesReaderService
				.GetResource( new[]
					{
						applicationName
					}
					, contextLiuid
					, licenseFile
					, resourceName
				).Count() == 1;
		}

		private Resource GetEncryptedResource( ILicenseFile licenseFile
			, string applicationName
			, string resourceName
			, string contextLiuid )
		{
			return resourcesReaderService
				.GetResource( new[]
					{
						applicationName
					}
					, contextLiuid
					, licenseFile
					, resourceName
				)
				.Single();
		}
	}
}
