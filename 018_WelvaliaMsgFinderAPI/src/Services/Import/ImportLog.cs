/*
 * Collects one import run's messages in three separate buffers: errors, warnings and info.
 * ToString renders them in that order, so errors come first however late they were logged.
 * LogChange puts changes in the info buffer and marks them as hypothetical when the run is a
 * simulation.
 */
using System.Text;

namespace Welvalia.MsgFinder.API.Services.Import
{
    public class ImportLog : IImportLog
    {
        private readonly StringBuilder _errors;
        private readonly StringBuilder _log;
        private readonly StringBuilder _warnings;

        public bool IsSimulation { get; }

        public ImportLog(bool isSimulation)
        {
            IsSimulation = isSimulation;
            _log = new StringBuilder();
            _warnings = new StringBuilder();
            _errors = new StringBuilder();
        }

        public void LogInfo(string message)
        {
            _log.AppendLine(message);
        }

        public void LogWarning(string message)
        {
            _warnings.AppendLine(message);
        }

        public void LogError(string message)
        {
            _errors.AppendLine(message);
        }

        /// <summary>
        /// The message goes to the info buffer. In simulation mode it first gets the prefix "Would
        /// have: " so the report shows the change was only simulated.
        /// </summary>
        public void LogChange(string message)
        {
            if (IsSimulation)
            {
                message = "Would have: " + message;
            }

            LogInfo(message);
        }

        /// <summary>
        /// Empty sections are left out, so a run that logged nothing yields an empty string. Info
        /// lines have no heading and follow the blank line after any error or warning block.
        /// </summary>
        public override string ToString()
        {
            var result = new StringBuilder();

            if (_errors.Length > 0)
            {
                result.AppendLine("ERRORS:");
                result.Append(_errors);
                result.AppendLine();
            }

            if (_warnings.Length > 0)
            {
                result.AppendLine("WARNINGS:");
                result.Append(_warnings);
                result.AppendLine();
            }

            if (_log.Length > 0)
            {
                result.Append(_log);
            }

            return result.ToString();
        }
    }
}
