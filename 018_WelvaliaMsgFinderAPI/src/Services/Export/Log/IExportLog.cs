/*
 * Disposable log for one export run, with calls to start it under a template name, write lines,
 * and end it.
 */
using System;
using System.Threading.Tasks;

namespace Welvalia.MsgFinder.API.Services.Export.Log
{
    public interface IExportLog : IDisposable
    {
        Task StartExport(string templateName);
        Task WriteLineAsync(string logMessage);
        Task EndExport();
    }
}
