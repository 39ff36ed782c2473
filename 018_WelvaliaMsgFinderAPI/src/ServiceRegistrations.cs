/*
 * Registers the API's services with the dependency-injection container through one extension
 * method on IServiceCollection. Context accessors, the mapper, the authorization handlers and the
 * memory cache adapter are singletons. The database context is scoped, so there is one per
 * request. Every other service is transient, so each resolution builds a new instance. Search
 * services are closed generic SearchService or FuzzySearchService types built from a query-builder
 * interface and a result DTO, so the builder registered for that interface decides which queries a
 * search runs.
 */
using AutoMapper;
using Welvalia.AddInfoLib;
using Welvalia.MsgFinder.API.Authorization;
using Welvalia.MsgFinder.API.Cache;
using Welvalia.MsgFinder.API.Services.BaseData;
using Welvalia.MsgFinder.API.Services.Export;
using Welvalia.MsgFinder.API.Services.Export.Parameters;
using Welvalia.MsgFinder.API.Services.Export.Report;
using Welvalia.MsgFinder.API.Services.Import;
using Welvalia.MsgFinder.API.Services.Import.Importers;
using Welvalia.MsgFinder.API.Services.Import.Importers.Translations;
using Welvalia.MsgFinder.API.Services.Import.Parameters;
using Welvalia.MsgFinder.API.Services.Language;
using Welvalia.MsgFinder.API.Services.Search;
using Welvalia.MsgFinder.API.Services.UserContext;
using Welvalia.MsgFinder.API.Utility;
using Welvalia.MsgFinder.Common.Model;
using Welvalia.MsgFinder.Common.Model.DTOs;
using Welvalia.MsgFinder.Common.Model.Entities;
using Welvalia.MsgFinder.Common.Services.Authentication;
using Welvalia.MsgFinder.Common.Services.UserContext;
using Welvalia.MsgFinder.Common.Utility;
using Welvalia.MsgFinder.External.Services.External;
using Welvalia.MsgFinder.External.Services.MessageTypeBatch;
using Welvalia.MsgFinder.External.Utility;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using Welvalia.MsgFinder.API.Services.Export.Log;

namespace Welvalia.MsgFinder.API
{
    public static class ServiceRegistrations
    {
        public static void AddMsgFinderServices(this IServiceCollection services)
        {
            // Both accessors are singletons that read ambient per-request state, so singletons can
            // depend on them without holding a stale context.
            services.AddSingleton<IHttpContextAccessor, HttpContextAccessor>();
            services.AddSingleton<IActionContextAccessor, ActionContextAccessor>();
            // GetMapper runs once, here at registration, and every consumer receives that same
            // mapper instance.
            services.AddSingleton(AutoMapperConfiguration.GetMapper());
            // Both handlers are registered under the same interface, so the authorization
            // framework resolves them as a collection and runs each one against every requirement
            // it evaluates.
            services.AddSingleton<IAuthorizationHandler, OnlineEnvironmentRequirementHandler>();
            services.AddSingleton<IAuthorizationHandler, PermissionRequirementHandler>();
            services.AddSingleton<IMemoryCacheAdapter, MemoryCacheAdapter>();

            // Within one request, every transient that asks for the context receives the same
            // instance. A singleton must not take it as a constructor dependency, or it would keep
            // one context alive beyond its scope.
            services.AddScoped<ILiMsgContext, LiMsgContext>();
            services.AddTransient<IUserContextService, UserContextService>();
            // The same class is registered under two interfaces as transient, so the two
            // resolutions are separate objects that share no state.
            services.AddTransient<IUserNameProvider, UserContextService>();
            services.AddTransient<ILoginService, LoginService>();
            services.AddTransient<ILegacyAuthenticationService, LegacyAuthenticationService>();
            services.AddTransient<IBaseDataProvider, BaseDataProvider>();
            services.AddTransient<ITaxonomyReassigner, TaxonomyReassigner>();
            services.AddTransient<IConditionParser, ConditionParser>();

            services.AddTransient<IMessageTypeQueryBuilder, MessageTypeQueryBuilder>();
            // The restricting decorator has its own interface, so the plain message-type builder
            // stays resolvable while the message-type search service below asks for the decorator
            // instead.
            services.AddTransient<IRestrictingMessageTypeQueryBuilderDecorator, RestrictingMessageTypeQueryBuilderDecorator>();
            services.AddTransient<ISearcher<MessageTypeSearchResultDto>, MessageTypeSearcher>();

            services.AddTransient<ITipQueryBuilder, TipQueryBuilder>();
            services.AddTransient<IFuzzyTipQueryBuilder, FuzzyTipQueryBuilder>();
            services.AddTransient<ISearcher<TipSearchResultDto>, TipSearcher>();
            services.AddTransient<ISearcher<FuzzyTipSearchResultDto>, FuzzyTipSearcher>();

            services.AddTransient<ISqlUtility, SqlUtility>();
            // Message-type search goes through the restricting decorator, while tip search uses
            // the undecorated tip builder.
            services.AddTransient<ISearchService<MessageTypeSearchResultDto>, SearchService<IRestrictingMessageTypeQueryBuilderDecorator, MessageTypeSearchResultDto>>();
            services.AddTransient<ISearchService<TipSearchResultDto>, SearchService<ITipQueryBuilder, TipSearchResultDto>>();
            // Fuzzy tip search uses a separate service interface and its own fuzzy query builder,
            // so it stays independent of the exact tip search above.
            services.AddTransient<IFuzzySearchService<FuzzyTipSearchResultDto>, FuzzySearchService<IFuzzyTipQueryBuilder, FuzzyTipSearchResultDto>>();

            services.AddTransient<ILegacyUserCreator, LegacyUserCreator>();

            services.AddTransient<IExportParametersMapper, ExportParametersMapper>();
            services.AddTransient<IExportService, ExportService>();
            services.AddTransient<IExportFolderFactory, ExportFolderFactory>();
            services.AddTransient<IExporterFactory, ExporterFactory>();

            services.AddTransient<IImportParametersMapper, ImportParametersMapper>();
            services.AddTransient<IImportService, ImportService>();
            services.AddTransient<IImporterFactory, ImporterFactory>();
            services.AddTransient<ITranslationImportService, TranslationImportService>();
            services.AddTransient<ITranslationsImporter, TranslationsImporter>();
            services.AddTransient<ITranslationsParser, TranslationsParser>();
            services.AddTransient<IImporterDatabaseUtility, ImporterDatabaseUtility>();
            services.AddTransient<ISystemTime, SystemTime>();
            services.AddTransient<IFileUtility, FileUtility>();
            services.AddTransient<IVersionRetriever, VersionRetriever>();

            // The typeof overload registers the closed generic TextProcessor for
            // AdditionalInfoContext only. It behaves like the generic AddTransient form.
            services.AddTransient(typeof(ITextProcessor<AdditionalInfoContext>), typeof(TextProcessor<AdditionalInfoContext>));
            // The resolver is bound to the same AdditionalInfoContext as the text processor above,
            // so both work on one context type.
            services.AddTransient<IMessageTextResolver<AdditionalInfoContext>, MessageTextResolver>();
            services.AddTransient<IAdditionalInfoProcessor, AdditionalInfoProcessor>();
            services.AddTransient<IXmlResultProvider, XmlResultProvider>();
            services.AddTransient<IContentResultFactory, ContentResultFactory>();
            services.AddTransient<IXmlService, XmlService>();
            services.AddTransient<IUserSearcher, UserSearcher>();
            services.AddTransient<IUILanguagesService, UILanguagesService>();

            services.AddTransient<IUserPreferencesService, UserPreferencesService>();

            services.AddTransient<ITranslationTextsCompletenessSqlQueryProvider, TranslationTextsCompletenessSqlQueryProvider>();
            services.AddTransient<IExportTemplateTextsReportService, ExportTemplateTextsReportService>();
            
            services.AddTransient<IExportFileExtensionResolver, ExportFileExtensionResolver>();

            services.AddTransient<ITranslationsExportParametersMapper, TranslationsExportParametersMapper>();
            services.AddTransient<ITranslationsExportLogFactory, TranslationsExportLogFactory>();

            // The batch service comes from the External project's namespace, yet it is resolved
            // from this same container like the rest.
            services.AddTransient<IMessageTypeBatchService, MessageTypeBatchService>();
        }
    }
}
