using ApplicationFolderManager.Enums;

namespace ApplicationFolderManager.Interfaces
{
    /// <summary>
    /// Hands out the application's folders; the library's caller provides the implementation.
    /// </summary>
    public interface IFolderManager
    {
        string GetAppFolder(AppFolderEnum folder);

        string ConvertLocalNameToGlobal(string folder);
    }
}
