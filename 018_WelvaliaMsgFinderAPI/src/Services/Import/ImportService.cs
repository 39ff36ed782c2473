/*
 * Runs a non-translation import. It builds a log whose simulation flag follows the parameters,
 * gets an importer for the requested type from the factory and lets that importer write into the
 * log. Any exception, including an unknown or unsupported type, is caught and becomes two error
 * lines. WithErrors is true only in that case, not when the importer logs errors without throwing.
 */
using System;
using System.Threading.Tasks;
using Welvalia.MsgFinder.API.Services.Import;
using Welvalia.MsgFinder.Common.Exceptions;

namespace Welvalia.MsgFinder.API.Services.Import
{
    public class ImportService : IImportService
    {
        public IImporterFactory ImporterFactory { get; }

        public ImportService(IImporterFactory importerFactory)
        {
            ImporterFactory = importerFactory;
        }

        public async Task<ImportResult> PerformImport(ImportParameters parameters)
        {
            var log = new ImportLog(parameters.SimulateOnly);

            var errorsOccurred = false;

            try
            {
                if (!parameters.Type.HasValue)
                {
                    throw new ImportException("Invalid import file.");
                }

                var importer = ImporterFactory.CreateImporter(parameters.Type.Value);
                await importer.Import(parameters, log);
            }
            catch (Exception exception)
            {
                // GetBaseException reports the innermost cause, such as a database error wrapped
                // in other exceptions.
                log.LogError(exception.GetBaseException().Message ?? "");
                log.LogError("The import was aborted.");
                errorsOccurred = true;
            }

            return new ImportResult
            {
                WithErrors = errorsOccurred,
                Log = log.ToString()
            };
        }
    }
}
