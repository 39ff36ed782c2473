/*
 * Import log with info, warning, error and change entries; ToString is part of the contract so the
 * log can be read as text.
 */
namespace Welvalia.MsgFinder.API.Services.Import
{
    public interface IImportLog
    {
        void LogInfo(string message);
        void LogWarning(string message);
        void LogError(string message);
        void LogChange(string message);
        string ToString();
    }
}
