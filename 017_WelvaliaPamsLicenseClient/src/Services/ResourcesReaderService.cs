/*
 * Reads the resources of the application that the application provider finds in the license file
 * for the given applications. It keeps those whose name equals the requested name and that appear
 * among the authorized secured entities from the base class. GetEntities supplies each Option's
 * Resources to that base logic.
 */
using Welvalia.Identity.Contracts;
using Welvalia.Pams.License.Client.Services.Contracts;
using SystemInterface;
using SystemInterface.Attributes;
using System.Collections.Generic;
using System.Linq;

namespace Welvalia.Pams.License.Client.Services
{
	/// <summary>
	///     Service for the reading of the resources from a license file.
	/// </summary>
	[GenerateFactory(typeof(IResourcesReaderServiceFactory))]
	public partial class ResourcesReaderService : SecuredEntitiesReaderServiceBase, IResourcesReaderService
	{
		/// <inheritdoc />
		public IEnumerable<Resource> GetResource( string[] applications
			, string connectionContext
			, ILicenseFile licenseFile
			, string resourceName )
		{
			var primary = ApplicationProvider.GetApplication( licenseFile, applications );
			// When no application matches, the result is an empty sequence rather than null.
			if ( primary == null ) return System.Array.Empty<Resource>();
			// The query is lazy, and it calls GetAuthorizedSecuredEntities again for every
			// name-matching resource during enumeration.
			return primary.Resources
					 .Where( r => r.Name == resourceName
						 && GetAuthorizedSecuredEntities( applications
								, connectionContext
								, licenseFile
							 )
							 .Contains( r.Name )
					 );
		}

		/// <inheritdoc />
		protected override IEnumerable<string> GetEntities( Option role )
		{
			return role.Resources;
		}
	}
}
