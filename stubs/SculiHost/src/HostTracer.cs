// Stand-in for the Sculi host's tracer window: traces go to standard output.
using System.Collections.Generic;
using System.IO;
using Welvalia.Sculi;

namespace SculiHost
{
    public class HostTracer : ISculiTracer
    {
        private readonly List<string> _lines = new List<string>();

        public void Trace(ISculiPlugin Plugin, TSculiTraceSeverity Severity, string Message)
        {
            Log(string.Format("[{0}] {1}{2}", Severity, Plugin == null ? string.Empty : Plugin.Name + ": ", Message));
        }

        public void Log(string Message)
        {
            _lines.Add(Message);
            System.Console.WriteLine("  Trace " + Message);
        }

        public bool SaveToFile(string FileName)
        {
            File.WriteAllLines(FileName, _lines);
            return true;
        }
    }
}
