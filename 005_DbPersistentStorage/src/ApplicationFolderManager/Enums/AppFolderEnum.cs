namespace ApplicationFolderManager.Enums
{
    /// <summary>
    /// This is the only folder kind GetAppFolder can be asked for.
    /// </summary>
    public enum AppFolderEnum
    {
        Database
    }
}
