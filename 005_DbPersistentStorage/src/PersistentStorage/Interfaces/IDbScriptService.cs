using System.Collections.Generic;
using System.Threading.Tasks;

namespace PersistentStorage.Interfaces
{
    /// <summary>
    /// Runs the database's init scripts and records which ones have run.
    /// </summary>
    public interface IDbScriptService
    {
        Task RunScript(string globalDbPath, string scriptText, string scriptId);

        Task<List<string>> GetExecutedScripts(string globalDbPath);

        Task<bool> IsDbVersionCapable(string globalDbPath);
    }
}
