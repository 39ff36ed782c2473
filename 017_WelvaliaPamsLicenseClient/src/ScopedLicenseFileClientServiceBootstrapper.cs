/*
 * Wraps a parent bootstrapper and passes most certificate, license-file, resource and rights
 * queries straight through to it, while keeping the application path this instance was built with.
 * The two-argument IsRightGranted fills in that stored path, so callers inside the scope can check
 * rights without naming their application. Nested scopes come from the factory, which receives
 * this instance as their parent. Calls that import license files, load rights for identities or
 * reset rights throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Welvalia.Cryptography.Authentication.Smartcards;
using Welvalia.Identity;
using Welvalia.Pams.License.Client.Factories.Interfaces;
using Welvalia.Pams.License.Client.Repositories;
using SystemInterface.Security.Certificate;

namespace Welvalia.Pams.License.Client
{
	public class ScopedLicenseFileClientServiceBootstrapper : ILicenseFileClientServiceBootstrapperInternal, ILicenseFileClientServiceBootstrapper
	{
		/// <summary>
		/// Application path for this scope, passed unchanged to the parent on scoped rights checks
		/// and to the factory when nesting.
		/// </summary>
		private readonly string[] application;
		private readonly ILicenseFileClientServiceBootstrapperInternal parentBootstrapper;
		private readonly IScopedLicenseFileClientServiceBootstrapperFactory scopedLicenseFileClientServiceBootstrapperFactory;

		public ScopedLicenseFileClientServiceBootstrapper(
			string[] application,
			ILicenseFileClientServiceBootstrapperInternal parentBootstrapper,
			IScopedLicenseFileClientServiceBootstrapperFactory scopedLicenseFileClientServiceBootstrapperFactory)
		{
			this.application = application;
			this.parentBootstrapper = parentBootstrapper;
			this.scopedLicenseFileClientServiceBootstrapperFactory = scopedLicenseFileClientServiceBootstrapperFactory;
		}

		public IEnumerable<SmartcardCertificate> GetAvailableIdentityCertificates()
		{
			return parentBootstrapper.GetAvailableIdentityCertificates();
		}

		public ILicenseFile GetLicenseFile<TLicenseFileProvider, TIdentifier>(TIdentifier identifier)
			where TLicenseFileProvider : ILicenseFileRepository<TIdentifier>
		{
			return parentBootstrapper.GetLicenseFile<TLicenseFileProvider, TIdentifier>(identifier);
		}

		public IX509Certificate GetLoadedCertificate()
		{
			return parentBootstrapper.GetLoadedCertificate();
		}

		public ILicenseFile GetLoadedLicenseFile()
		{
			return parentBootstrapper.GetLoadedLicenseFile();
		}

		public async Task<byte[]> GetResourceAsync(string resourceName, string contextLiuid)
		{
			// ConfigureAwait(false) stops the continuation from resuming on the caller's
			// synchronization context, and the parent's bytes are returned unchanged.
			return await parentBootstrapper.GetResourceAsync(resourceName, contextLiuid).ConfigureAwait(false);
		}

		/// <summary>
		/// The new scope gets this scope's path and this instance as its parent, so its rights
		/// checks pass through this wrapper on their way up.
		/// </summary>
		public ILicenseFileClientServiceBootstrapper GetScopedBootstrapper(string applicationname)
		{
			return scopedLicenseFileClientServiceBootstrapperFactory.Create(applicationname, application, this);
		}

		public bool HasResource(string resourceName, string contextLiuid)
		{
			return parentBootstrapper.HasResource(resourceName, contextLiuid);
		}

		/// <summary>
		/// This scope rejects the change rather than forwarding it to the parent.
		/// </summary>
		public void ImportLicenseFile(ILicenseFile licenseFile)
		{
			throw new NotSupportedException("It's not supported to import a license file");
		}

		public bool IsIdentityAuthenticated()
		{
			return parentBootstrapper.IsIdentityAuthenticated();
		}

		public bool IsRightGranted(string[] application, string contextLiuid, string right)
		{
			return parentBootstrapper.IsRightGranted(application, contextLiuid, right);
		}

		/// <summary>
		/// For example, a scope built with {"A","B"} checks the right against the parent with the
		/// application {"A","B"}.
		/// </summary>
		public bool IsRightGranted(string contextLiuid, string right)
		{
			return parentBootstrapper.IsRightGranted(application, contextLiuid, right);
		}

		public void LoadRightsForIdentities(IdentityBase fileOwner, IdentityBase licenseOwner)
		{
			throw new NotSupportedException("It's not supported to load rights for an identity");
		}

		public void ResetRights()
		{
			throw new NotSupportedException("It's not supported to reset the rights.");
		}

		public void SaveLicenseFileForMcom(ILicenseFile licenseFile)
		{
			throw new NotImplementedException();
		}

		public void WriteLicenseFile(ILicenseFile licenseFile, string fileStorage, string fileName)
		{
			throw new NotImplementedException();
		}
	}
}
