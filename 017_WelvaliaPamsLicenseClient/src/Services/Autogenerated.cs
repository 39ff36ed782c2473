using SystemInterface.Attributes;

namespace Welvalia.Pams.License.Client.Services
{
	partial class ResourceProviderService
	{
		public ResourceProviderService(Welvalia.Pams.License.Client.AuthenticationStrategies.IAuthenticationStrategy authenticationStrategy, Welvalia.Pams.License.Client.Services.Contracts.IResourcesReaderService resourcesReaderService, Welvalia.Pams.License.Services.Contracts.ISymmetricEncryptionService symmetricEncryptionService)
		{
			this.authenticationStrategy = authenticationStrategy;
			this.resourcesReaderService = resourcesReaderService;
			this.symmetricEncryptionService = symmetricEncryptionService;
			
		}
	}
	
	partial class ResourcesReaderService
	{
		public ResourcesReaderService(Welvalia.Identity.Contracts.ILiuipValidatorFactory liuipValidatorFactory, SystemInterface.IDateTime dateTimeWrap, Welvalia.Pams.License.Client.Services.Contracts.IApplicationProvider applicationProvider) : base(liuipValidatorFactory, dateTimeWrap, applicationProvider)
		{
			
		}
	}

	[System.CodeDom.Compiler.GeneratedCode("DeveloperInTheFlow.FactoryGenerator", "1.0")]
	[System.Diagnostics.DebuggerNonUserCode]
	public class ResourcesReaderServiceFactory : Welvalia.Pams.License.Client.Services.Contracts.IResourcesReaderServiceFactory
	{
		private readonly System.Func<SystemInterface.IDateTime> dateTimeWrap;
		private readonly System.Func<Welvalia.Pams.License.Client.Services.Contracts.IApplicationProvider> applicationProvider;

		public ResourcesReaderServiceFactory(System.Func<SystemInterface.IDateTime> dateTimeWrap, System.Func<Welvalia.Pams.License.Client.Services.Contracts.IApplicationProvider> applicationProvider)
		{
			this.dateTimeWrap = dateTimeWrap;
			this.applicationProvider = applicationProvider;
		}

		public Welvalia.Pams.License.Client.Services.Contracts.IResourcesReaderService Create(Welvalia.Identity.Contracts.ILiuipValidatorFactory liuipValidatorFactory)
		{
			return new ResourcesReaderService(liuipValidatorFactory, this.dateTimeWrap(), this.applicationProvider());
		}
	}

	[System.CodeDom.Compiler.GeneratedCode("DeveloperInTheFlow.FactoryGenerator", "1.0")]
	[System.Diagnostics.DebuggerNonUserCode]
	public class SecuredEntitiesReaderServiceFactory : Welvalia.Pams.License.Client.Services.Contracts.ISecuredEntitiesReaderServiceFactory
	{
		private readonly System.Func<SystemInterface.IDateTime> dateTimeWrap;
		private readonly System.Func<Welvalia.Pams.License.Client.Services.Contracts.IApplicationProvider> applicationProvider;

		public SecuredEntitiesReaderServiceFactory(System.Func<SystemInterface.IDateTime> dateTimeWrap, System.Func<Welvalia.Pams.License.Client.Services.Contracts.IApplicationProvider> applicationProvider)
		{
			this.dateTimeWrap = dateTimeWrap;
			this.applicationProvider = applicationProvider;
		}

		public Welvalia.Pams.License.Client.Services.Contracts.ISecuredEntitiesReaderService Create(Welvalia.Identity.Contracts.ILiuipValidatorFactory liuipValidatorFactory)
		{
			return new SecuredEntitiesReaderService(liuipValidatorFactory, this.dateTimeWrap(), this.applicationProvider());
		}
	}
}
