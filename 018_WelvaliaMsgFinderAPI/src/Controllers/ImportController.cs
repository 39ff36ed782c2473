/*
 * Runs message imports and translation imports through two POST endpoints. A caller must satisfy
 * both the OnlineEnvironment and the PerformImports policies. Each endpoint maps the incoming DTO
 * to service parameters, awaits the matching import service and maps its result back. The message
 * import uses a dedicated parameters mapper and builds its result DTO by hand; the translation
 * import uses AutoMapper in both directions.
 */
using System.Threading.Tasks;
using AutoMapper;
using Welvalia.MsgFinder.API.Services.Import;
using Welvalia.MsgFinder.API.Services.Import.Parameters;
using Welvalia.MsgFinder.Common.Model.DataObjects.Translations;
using Welvalia.MsgFinder.Common.Model.DTOs;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Welvalia.MsgFinder.API.Controllers
{
    [Route("api/[controller]")]
    [Authorize(Policy = "OnlineEnvironment")]
    [Authorize(Policy = "PerformImports")]
    [ResponseCache(CacheProfileName = "NoCaching")]
    public class ImportController : Controller
    {
        public IImportParametersMapper ImportParametersMapper { get; set; }
        public IImportService ImportService { get; set; }
        public ITranslationImportService TranslationImportService { get; }
        public IMapper Mapper { get; }

        public ImportController(IImportParametersMapper importParametersMapper, IImportService importService, ITranslationImportService translationImportService, IMapper mapper)
        {
            ImportParametersMapper = importParametersMapper;
            ImportService = importService;
            TranslationImportService = translationImportService;
            Mapper = mapper;
        }


        [HttpPost("performimport")]
        public async Task<ImportResultDto> PerformImport([FromBody] ImportParametersDto importParametersDto)
        {
            // Here the parameters go through the injected IImportParametersMapper rather than
            // through the AutoMapper instance that the translation import uses.
            ImportParameters importParameters = ImportParametersMapper.Map(importParametersDto);
            ImportResult importResult = await ImportService.PerformImport(importParameters);
            
            // Only Log and WithErrors are copied into the response; any other members of
            // ImportResult are not returned.
            return new ImportResultDto
            {
                Log = importResult.Log,
                WithErrors = importResult.WithErrors
            };
        }

        [HttpPost("performtranslationimport")]
        public async Task<TranslationImportResultDto> PerformTranslationImport([FromBody] TranslationImportParametersDto importParametersDto)
        {
            var importParameters = Mapper.Map<TranslationImportParameters>(importParametersDto);
            // The service result is returned whole through AutoMapper, unlike the hand-built DTO
            // of the message import.
            TranslationImportResult importResult = await TranslationImportService.PerformImport(importParameters);

            return Mapper.Map<TranslationImportResultDto>(importResult);
        }
    }
}
