/*
 * Makes random file and folder names, turns names into file-system-safe ones, and lists a
 * directory's files newest first.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Welvalia.MsgFinder.Common.Utility
{
    public class FileUtility : IFileUtility
    {
        public string GetRandomFileName()
        {
            return Path.GetRandomFileName();
        }

        public string GetRandomFolderName()
        {
            // Removing the dot turns a random name such as "abcdefgh.ijk" into "abcdefghijk".
            return GetRandomFileName().Replace(".", "");
        }
        
        public string SanitizeFileName(string fileName)
        {
            var invalidFileNameChars = new List<char> { '&', '%', '+' };
            invalidFileNameChars.AddRange(Path.GetInvalidFileNameChars());

            // The characters '&', '%' and '+', the platform's invalid file-name characters and
            // spaces all become '_', so "a&b c.txt" becomes "a_b_c.txt".
            fileName = invalidFileNameChars.Aggregate(fileName, (current, invalidFileNameChar) => current.Replace(invalidFileNameChar, '_'));
            fileName = fileName.Replace(' ', '_');

            return fileName;
        }
        
        public string[] GetFilesInDirectory(string directoryPath)
        {
            var directoryInfo = new DirectoryInfo(directoryPath);
            // Only top-level files are listed, as bare names, ordered by creation time with the
            // newest first.
            return directoryInfo.GetFiles().OrderByDescending(a => a.CreationTime).Select(a => a.Name).ToArray();
        }
    }
}
