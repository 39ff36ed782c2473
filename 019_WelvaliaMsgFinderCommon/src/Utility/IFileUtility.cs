namespace Welvalia.MsgFinder.Common.Utility
{
    /// <summary>
    /// Some file utilities to share
    /// </summary>
    public interface IFileUtility
    {
        /// <summary>
        /// Generates random file name with no extension
        /// </summary>
        /// <returns>Returns random file name</returns>
        string GetRandomFileName();

        /// <summary>
        /// Generates random folder name
        /// </summary>
        /// <returns>Returns random folder name</returns>
        string GetRandomFolderName();

        /// <summary>
        /// Sanitizes file name
        /// </summary>
        /// <param name="fileName">Path to file</param>
        /// <returns>Returns sanitized file name</returns>
        string SanitizeFileName(string fileName);

        /// <summary>
        /// Gets array of full paths to files.
        /// </summary>
        /// <param name="directoryPath">Path to directory to search in</param>
        /// <returns>Returns array of full paths to files</returns>
        string[] GetFilesInDirectory(string directoryPath);
    }
}
