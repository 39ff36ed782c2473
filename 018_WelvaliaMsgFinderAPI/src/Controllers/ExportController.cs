/*
 * Exposes HTTP endpoints for export templates: listing, reading, creating, updating, deleting and
 * marking them as favorites, plus running exports, listing archived export files, reporting
 * translation completeness and listing XSLT transformations. Template endpoints read and write
 * through the database context. Each collection sent in a DTO replaces the stored child rows, and
 * a collection left null keeps them. Export endpoints turn request DTOs into service parameters
 * through the mappers, let the export service write a file, and return only its name under an
 * "/exports/" prefix. Completeness reports are cached per template id, and a successful template
 * update evicts both cached reports for that id.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Welvalia.MsgFinder.API.Cache;
using Welvalia.MsgFinder.API.Services.Export;
using Welvalia.MsgFinder.API.Services.Export.Parameters;
using Welvalia.MsgFinder.API.Services.Search;
using Welvalia.MsgFinder.API.Services.UserContext;
using Welvalia.MsgFinder.Common.Model.DataObjects.Translations;
using Welvalia.MsgFinder.Common.Model.DTOs;
using Welvalia.MsgFinder.Common.Model.Entities;
using Welvalia.MsgFinder.Common.Utility;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System.IO;
using Welvalia.MsgFinder.API.Services.Export.Report;

namespace Welvalia.MsgFinder.API.Controllers
{
    /// <summary>
    /// Callers must satisfy both the "OnlineEnvironment" and "PerformExports" policies for every
    /// action, and actions that change templates add "ModifyExportTemplates"; the "NoCaching"
    /// profile applies to every response.
    /// </summary>
    [Route("api/[controller]")]
    [Authorize(Policy = "OnlineEnvironment")]
    [Authorize(Policy = "PerformExports")]
    [ResponseCache(CacheProfileName = "NoCaching")]
    public class ExportController : Controller
    {
        /// <summary>
        ///     Cache for improve performance.
        /// </summary>
        public IMemoryCacheAdapter Cache { get; }

        /// <summary>
        ///     Database context.
        /// </summary>
        public ILiMsgContext Context { get; }

        /// <summary>
        ///     The mapper.
        /// </summary>
        public IMapper Mapper { get; }

        /// <summary>
        ///     The export parameters mapper.
        /// </summary>
        public IExportParametersMapper ExportParametersMapper { get; }

        /// <summary>
        ///     The export service.
        /// </summary>
        public IExportService ExportService { get; }

        /// <summary>
        ///     The export template texts report service.
        /// </summary>
        public IExportTemplateTextsReportService ExportTemplateTextsReportService { get; }

        /// <summary>
        /// Supplies the current user's name, which is matched against user AdName values for
        /// favorites.
        /// </summary>
        public IUserContextService UserContextService { get; }
        /// <summary>
        /// Turns the translations export request DTO into parameters that carry the resolved
        /// template and source language.
        /// </summary>
        public ITranslationsExportParametersMapper TranslationsExportParametersMapper { get; }

        /// <summary>
        /// All dependencies come from the container and are stored unchanged in read-only
        /// properties.
        /// </summary>
        public ExportController(ILiMsgContext context
            , IMapper mapper
            , IExportParametersMapper exportParametersMapper
            , IExportService exportService
            , IExportTemplateTextsReportService exportTemplateTextsReportService
            , IUserContextService userContextService
            , ITranslationsExportParametersMapper translationsExportParametersMapper
            , IMemoryCacheAdapter memoryCache)
        {
            Cache = memoryCache;
            Context = context;
            Mapper = mapper;
            ExportParametersMapper = exportParametersMapper;
            ExportService = exportService;
            ExportTemplateTextsReportService = exportTemplateTextsReportService;
            UserContextService = userContextService;
            TranslationsExportParametersMapper = translationsExportParametersMapper;
        }

        #region Templates

        [HttpGet("templates")]
        [ProducesResponseType(typeof(SearchResultSet<ExportTemplateDto>), StatusCodes.Status200OK)]
        public async Task<ActionResult> Query([FromQuery] int offset = 0
            , [FromQuery] int limit = 1000
            , [FromQuery] string nameFilter = null
            , [FromQuery] bool justFavorites = false)
        {
            // The Include calls load every collection that CreateExportTemplateDto reads, so
            // mapping the page needs no further queries.
            var baseDataSet = Context.ExportTemplates
                .Include(_ => _.ExportTemplateFilters)
                .Include(_ => _.ExportTemplateLanguages)
                .Include(_ => _.ExportTemplateTipTypes)
                .Include(_ => _.Users);

            // Both sides are lowered, so the match ignores case and can sit anywhere in the name:
            // filter "Abc" matches a template named "xABCx".
            if (!string.IsNullOrEmpty(nameFilter))
                baseDataSet = baseDataSet.Where(template => template.Name.ToLower().Contains(nameFilter.ToLower()));
            // Keeps only templates whose Users list holds the caller's AdName.
            if (justFavorites)
                baseDataSet = baseDataSet.Where(template => template.Users.Any(user => user.AdName == UserContextService.UserName));

            // Ordering by Name gives stable pages: offset 20 with limit 10 returns the 21st to
            // 30th names in sort order.
            var exportTemplates = await baseDataSet.OrderBy(_ => _.Name).Skip(offset).Take(limit).ToListAsync();

            // TotalCount runs a second query on the filtered set before Skip and Take, so the
            // client sees the full match count next to one page.
            return Ok(new SearchResultSet<ExportTemplateDto>
            {
                Results = exportTemplates.Select(template =>
                {
                    return CreateExportTemplateDto(template, false, UserContextService.UserName);
                }).ToArray(),
                TotalCount = await baseDataSet.CountAsync()
            });
        }

        /// <summary>
        /// Maps the entity with the mapper and then sets IsFavorite when any attached user has the
        /// given AdName. currentUserAdName defaults to an empty string, and CreateTemplate relies
        /// on that default. When skipReferences is false it also copies filters, language ids and
        /// tip type ids, which requires those collections to be loaded. Every call in this class
        /// passes false.
        /// </summary>
        private ExportTemplateDto CreateExportTemplateDto(TExportTemplate exportTemplate, bool skipReferences, string currentUserAdName = "")
        {
            var templateDto = Mapper.Map<TExportTemplate, ExportTemplateDto>(exportTemplate, opt =>
            {
                opt.AfterMap((source, destination) =>
                {
                    destination.IsFavorite = source.Users.Any(a => a.AdName == currentUserAdName);
                });
            });


            // Skipping references leaves Filters, ExportLanguages and IncludedTipTypes at whatever
            // values the mapper gave them.
            if (!skipReferences)
            {
                templateDto.Filters = exportTemplate.ExportTemplateFilters.Select(exportTemplateFilter => new ExportTemplateFilterDto
                {
                    Id = exportTemplateFilter.Id,
                    MessageGroupId = exportTemplateFilter.MessageGroupId,
                    MessageSubgroupId = exportTemplateFilter.MessageSubgroupId,
                    LiuidId = exportTemplateFilter.LiuidId,
                    ComponentId = exportTemplateFilter.ComponentId
                }).ToArray();

                // Only the language ids are returned, not the link rows.
                templateDto.ExportLanguages
                    = exportTemplate.ExportTemplateLanguages.Select(a => a.LanguageId).ToArray();

                // ExportTemplateTipTypes is in Query's Include list, so the query for the list
                // loads it with the templates.
                templateDto.IncludedTipTypes
                    = exportTemplate.ExportTemplateTipTypes.Select(a => a.TipTypeId).ToArray();
            }

            return templateDto;
        }

        /// <summary>
        /// When no template has the id, null is returned instead of NotFound.
        /// </summary>
        [HttpGet("templates/{id}")]
        public async Task<ExportTemplateDto> GetTemplate(int id)
        {
            var template = await Context.ExportTemplates
                .Include(_ => _.ExportTemplateLanguages)
                .Include(_ => _.ExportTemplateTipTypes)
                .Include(_ => _.ExportTemplateFilters)
                .Include(_ => _.Users)
                .SingleOrDefaultAsync(_ => _.Id == id);

            // SingleOrDefaultAsync returns null when no row matches and throws if more than one
            // does.
            if (template == null)
                return null;

            return CreateExportTemplateDto(template, false, UserContextService.UserName);
        }

        [HttpPost("templates")]
        [Authorize(Policy = "ModifyExportTemplates")]
        [ValidateModelState]
        [ProducesResponseType(typeof(ExportTemplateDto), StatusCodes.Status200OK)]
        public async Task<ActionResult> CreateTemplate([FromBody] ExportTemplateDto exportTemplateDto)
        {
            // An empty or null name gets 400 before any database work.
            if (string.IsNullOrEmpty(exportTemplateDto.Name))
            {
                return BadRequest();
            }

            // The uniqueness check compares names exactly and runs before the transaction opens.
            var doesAlreadyExist = await Context.ExportTemplates.AnyAsync(_ => _.Name == exportTemplateDto.Name);
            if (doesAlreadyExist)
            {
                return StatusCode(StatusCodes.Status409Conflict, $"Export Template already exists with the requested name.");
            }

            // The insert and all child rows are saved in one transaction, so a failure leaves no
            // partial template behind.
            using (var transaction = Context.BeginTransaction())
            {
                try
                {
                    var exportTemplate = Mapper.Map<TExportTemplate>(exportTemplateDto);
                    Context.ExportTemplates.Add(exportTemplate);

                    // These helpers run after the entity is added to the set, so the child rows
                    // they attach are inserted with it by the same SaveChangesAsync.
                    SetExportTemplateFilters(exportTemplateDto, exportTemplate);
                    SetExportLanguages(exportTemplateDto, exportTemplate);
                    SetIncludedTipTypes(exportTemplateDto, exportTemplate);

                    await Context.SaveChangesAsync();
                    transaction.Commit();

                    // The response is built from the saved entity, so it includes the id and the
                    // child rows that were just written.
                    return Ok(CreateExportTemplateDto(exportTemplate, false));
                }
                catch
                {
                    // The transaction is rolled back and the exception rethrown, so the error
                    // still reaches the pipeline unchanged.
                    transaction.Rollback();
                    throw;
                }
            }
        }

        [HttpPut("templates/{id}")]
        [Authorize(Policy = "ModifyExportTemplates")]
        [ValidateModelState]
        public async Task<ActionResult> UpdateTemplate(int id, [FromBody] ExportTemplateDto exportTemplateDto)
        {
            // Reading the template, copying the scalar fields and replacing the child rows all
            // share one transaction.
            using (var transaction = Context.BeginTransaction())
            {
                try
                {
                    var template = await Context.ExportTemplates.SingleOrDefaultAsync(_ => _.Id == id);
                    if (template == null)
                        return NotFound();

                    // Copies the DTO onto the tracked entity, so SaveChangesAsync writes only the
                    // changed columns.
                    Mapper.Map(exportTemplateDto, template);

                    SetExportTemplateFilters(exportTemplateDto, template);
                    SetExportLanguages(exportTemplateDto, template);
                    SetIncludedTipTypes(exportTemplateDto, template);

                    await Context.SaveChangesAsync();
                    transaction.Commit();

                    // The keys follow the same "{prefix}_{id}" form the completeness endpoints
                    // cache under. They are evicted only after the commit, so the next request
                    // recomputes both reports from the updated template.
                    Cache.Remove(
                        $"{CacheKeys.MessageTranslationTextsCompleteness}_{id}");
                    Cache.Remove(
                        $"{CacheKeys.TipTranslationTextsCompleteness}_{id}");

                    return Ok();
                }
                catch
                {
                    transaction.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// A null Filters list keeps the stored filters, while an empty list deletes them all. The
        /// old rows are passed to RemoveRange before Clear; the other order would give RemoveRange
        /// an empty collection and only detach the old rows.
        /// </summary>
        private void SetExportTemplateFilters(ExportTemplateDto exportTemplateDto, TExportTemplate exportTemplate)
        {
            if (exportTemplateDto.Filters == null)
                return;

            Context.ExportTemplateFilters.RemoveRange(exportTemplate.ExportTemplateFilters);
            exportTemplate.ExportTemplateFilters.Clear();

            foreach (var exportTemplateFilterDto in exportTemplateDto.Filters)
            {
                var exportTemplateFilter = new TExportTemplateFilter
                {
                    MessageGroupId = exportTemplateFilterDto.MessageGroupId,
                    MessageSubgroupId = exportTemplateFilterDto.MessageSubgroupId,
                    LiuidId = exportTemplateFilterDto.LiuidId,
                    ComponentId = exportTemplateFilterDto.ComponentId
                };

                // New filters are attached through the navigation collection, so the template key
                // is set when the context saves.
                exportTemplate.ExportTemplateFilters.Add(exportTemplateFilter);
            }
        }

        /// <summary>
        /// Follows the same replace-all rule as the filter helper: null keeps the stored languages,
        /// and an empty array removes them. Each language id becomes a new link row.
        /// </summary>
        private void SetExportLanguages(ExportTemplateDto exportTemplateDto, TExportTemplate exportTemplate)
        {
            if (exportTemplateDto.ExportLanguages == null)
                return;

            Context.ExportTemplateLanguages.RemoveRange(exportTemplate.ExportTemplateLanguages);
            exportTemplate.ExportTemplateLanguages.Clear();

            foreach (var languageId in exportTemplateDto.ExportLanguages)
            {
                var templateLanguage = new RTExportTemplateLanguage
                {
                    LanguageId = languageId
                };

                exportTemplate.ExportTemplateLanguages.Add(templateLanguage);
            }
        }

        /// <summary>
        /// Uses the same replace-all rule for tip types: null keeps the stored links, and any
        /// array, even an empty one, replaces them with one link row per id.
        /// </summary>
        private void SetIncludedTipTypes(ExportTemplateDto exportTemplateDto, TExportTemplate exportTemplate)
        {
            if (exportTemplateDto.IncludedTipTypes == null)
                return;

            Context.ExportTemplateTipTypes.RemoveRange(exportTemplate.ExportTemplateTipTypes);
            exportTemplate.ExportTemplateTipTypes.Clear();

            foreach (var tipTypeId in exportTemplateDto.IncludedTipTypes)
            {
                var templateTipType = new RTExportTemplateTipType
                {
                    TipTypeId = tipTypeId
                };

                exportTemplate.ExportTemplateTipTypes.Add(templateTipType);
            }
        }

        /// <summary>
        /// The template is loaded with all its collections so that the context tracks the dependent
        /// rows when Remove marks the template deleted.
        /// </summary>
        [HttpDelete("templates/{id}")]
        [Authorize(Policy = "ModifyExportTemplates")]
        public async Task<ActionResult> DeleteTemplate(int id)
        {
            var template = await Context.ExportTemplates
                .Include(_ => _.ExportTemplateLanguages)
                .Include(_ => _.ExportTemplateTipTypes)
                .Include(_ => _.ExportTemplateFilters)
                .Include(_ => _.Users)
                .SingleOrDefaultAsync(_ => _.Id == id);

            if (template == null)
                return NotFound();

            Context.ExportTemplates.Remove(template);
            await Context.SaveChangesAsync();

            return Ok();
        }

        #endregion

        #region Exports

        /// <summary>
        /// The route id is not read, and the body parameters alone select what is exported. Any
        /// exception becomes a 400 with the exception message. On success only the file name is
        /// returned: a result file "out/run/result.csv" gives "/exports/result.csv".
        /// </summary>
        [HttpPost("templates/{id}/performexport")]
        [ProducesResponseType(typeof(string), StatusCodes.Status200OK)]
        public async Task<ActionResult> PerformExport(int id, [FromBody] ExportParametersDto exportParameters)
        {
            try
            {
                var exportParams = ExportParametersMapper.Map(exportParameters);
                var resultFile = await ExportService.PerformExport(exportParams);

                return Ok($"/exports/{Path.GetFileName(resultFile)}");
            }
            catch (Exception e)
            {
                return BadRequest($"Failed to perform export: {e.Message}");
            }
        }

        [HttpPost("templates/{id}/performxmlexport")]
        [ProducesResponseType(typeof(string), StatusCodes.Status200OK)]
        public async Task<ActionResult> PerformXmlExport(int id, [FromBody] XmlExportParametersDto xmlExportParameters)
        {
            try
            {
                // This overload is awaited, and it returns null when the chosen XSLT file cannot
                // be found.
                var exportParams = await ExportParametersMapper.Map(xmlExportParameters);
                if(exportParams == null)
                {
                    return BadRequest("Chosen XSLT file does not exsist.");
                }
                var resultFile = await ExportService.PerformExport(exportParams);

                return Ok($"/exports/{Path.GetFileName(resultFile)}");
            }
            catch (Exception e)
            {
                return BadRequest($"Failed to perform export: {e.Message}");
            }
        }

        /// <summary>
        /// Validates the mapped parameters before the service runs: the template and source
        /// language must both resolve, and the template needs at least one export language. Each
        /// check that fails returns a 400 with its own message.
        /// </summary>
        [HttpPost("templates/{id}/performtranslationsexport")]
        [ProducesResponseType(typeof(string), StatusCodes.Status200OK)]
        public async Task<ActionResult> PerformTranslationsExport(int id,
            [FromBody] TranslationsExportParametersDto exportParmetersDto)
        {
            try
            {
                var exportParams = await TranslationsExportParametersMapper.Map(exportParmetersDto);
                if (exportParams.ExportTemplate == null || exportParams.SourceLanguage == null)
                {
                    return BadRequest($"Failed to perform export: input parameters not valid");
                }

                if (exportParams.ExportTemplate.ExportTemplateLanguages.Count < 1)
                {
                    return BadRequest($"Failed to perform export: the selected export template must have at least 1 export languages");
                }

                var resultFile = await ExportService.PerformTranslationsExport(exportParams);

                return Ok($"/exports/{Path.GetFileName(resultFile)}");
            }
            catch (Exception e)
            {
                return BadRequest($"Failed to perform export: {e.Message}");
            }
        }

        /// <summary>
        /// Rewrites each archived file path into the same "/exports/{name}" form that the export
        /// endpoints return.
        /// </summary>
        [HttpGet("archive")]
        public string[] GetArchivedExports()
        {
            return ExportService.GetArchivedExportFiles().Select(file => $"/exports/{Path.GetFileName(file)}").ToArray();
        }

        #endregion

        /// <summary>
        /// GetOrCreateAsync runs the report service only when the key
        /// "{MessageTranslationTextsCompleteness}_{id}" is missing or expired. Entries use the
        /// ExpiresFrequently absolute lifetime, and UpdateTemplate removes them early. The cached
        /// report is mapped to a DTO on every call.
        /// </summary>
        [HttpGet("templates/{id}/messagetextstranslationcompleteness")]
        public async Task<TranslationTextsCompletenessDto> GetMessageTextsTranslationCompleteness(int id)
        {
            var textsCompleteness = await Cache.GetOrCreateAsync($"{CacheKeys.MessageTranslationTextsCompleteness}_{id}", entry =>
            {
                entry.AbsoluteExpirationRelativeToNow = CacheExpirationTimes.ExpiresFrequently;

                return ExportTemplateTextsReportService.GetTranslationTextsCompleteness(id, ExportTextType.MessageText);
            });

            return Mapper.Map<TranslationTextsCompletenessDto>(textsCompleteness);
        }

        /// <summary>
        /// Works like the message-text report but for tip texts, under its own cache key prefix,
        /// which UpdateTemplate also evicts.
        /// </summary>
        [HttpGet("templates/{id}/tiptextstranslationcompleteness")]
        public async Task<TranslationTextsCompletenessDto> GetTipTextsTranslationCompleteness(int id)
        {
            var textsCompleteness = await Cache.GetOrCreateAsync($"{CacheKeys.TipTranslationTextsCompleteness}_{id}", entry =>
            {
                entry.AbsoluteExpirationRelativeToNow = CacheExpirationTimes.ExpiresFrequently;

                return ExportTemplateTextsReportService.GetTranslationTextsCompleteness(id, ExportTextType.TipText);
            });

            return Mapper.Map<TranslationTextsCompletenessDto>(textsCompleteness);
        }

        /// <summary>
        /// Adds or removes the caller in the template's Users collection, which is the relation
        /// that IsFavorite and the justFavorites filter read.
        /// </summary>
        [HttpPut("templates/{id}/favorite")] 
        public async Task<ActionResult> UpdateTemplateToUserRelationship(int id, [FromBody] ExportTemplateIsFavoriteDto templateIsFavorite)
        {
            var template = await Context.ExportTemplates.Include(_ => _.Users).SingleOrDefaultAsync(_ => _.Id == id);
            var user = await Context.Users.SingleOrDefaultAsync(_ => _.AdName == UserContextService.UserName);

            // When the template or the caller's user row is missing, the response is 404 with
            // TemplateId from the body, not the route id.
            if (user == null || template == null)
                return NotFound(templateIsFavorite.TemplateId);

            if (templateIsFavorite.IsFavorite)
                template.Users.Add(user);
            else
                template.Users.Remove(user);

            await Context.SaveChangesAsync();
            return Ok();
        }

        #region XSLT Templates

        /// <summary>
        /// Returns 204 when no transformations exist.
        /// </summary>
        [HttpGet("xml")]
        public async Task<ActionResult> GetXmlTemplates()
        {
            var templates = await Context.XmlExportTransformations.ToListAsync();
            if (!templates.Any())
            {
                return NoContent();
            }
            // Stylesheet is set to null on the loaded entities so the DTOs leave out the
            // stylesheet content. No SaveChangesAsync runs in this action, so the stored
            // stylesheets are not changed.
            foreach (var template in templates)
            {
                template.Stylesheet = null;
            }
            return Ok(Mapper.Map<XmlExportTransformationDto[]>(templates));
        }

        #endregion

    }
}
