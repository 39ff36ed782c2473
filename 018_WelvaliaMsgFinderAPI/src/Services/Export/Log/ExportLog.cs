/*
 * Writes a plain-text export log through a TextWriter that it closes on Dispose, so the log owns
 * the writer. StartExport writes a title, an underline and the start time, WriteLineAsync adds
 * free lines, and EndExport writes the end time.
 */
using Welvalia.MsgFinder.Common.Utility;
using System.Threading.Tasks;

namespace Welvalia.MsgFinder.API.Services.Export.Log
{
    public class ExportLog : IExportLog, System.IDisposable
    {
        public System.IO.TextWriter TextWriter { get; }
        public ISystemTime SystemTime { get; }

        public ExportLog(System.IO.TextWriter textWriter, ISystemTime systemTime)
        {
            TextWriter = textWriter;
            SystemTime = systemTime;
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        public async Task StartExport(string templateName)
        {

            await TextWriter.WriteLineAsync($"Export with template '{templateName}'");
            await TextWriter.WriteLineAsync($"============================================");
            // Times come from the injected ISystemTime and are converted to UTC. They are written
            // in the fixed pattern "yyyy-MM-dd HH:mm:ss UTC".
            await TextWriter.WriteLineAsync($"Export started at {SystemTime.Current.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss UTC")}");
        }

        public async Task WriteLineAsync(string logMessage)
        {
            await TextWriter.WriteLineAsync(logMessage);
        }

        public async Task EndExport()
        {
            await TextWriter.WriteLineAsync($"Export ended at {SystemTime.Current.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss UTC")}");
        }

        /// <summary>
        /// Only the disposing path closes the writer. Called with false, nothing is released.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }
            TextWriter.Close();
        }
    }
}
