/*
 * Keeps a local copy of a peer file in a shared cache folder under the common application data
 * directory, using the peer's CRC32 in hex as the file name. The constructor creates the cache
 * folder if it is missing, so the copy methods can assume it exists. IsCachedItem checks whether
 * that copy exists, CopyToCache stores a local file under it and CopyFromCache writes it out to a
 * destination. Each failure is logged and rethrown as ESculiCacheFileException wrapping the caught
 * exception's InnerException.
 */
using System;
using System.IO;
using Welvalia.MCom.Internal;
using Welvalia.MCom.SpsMonitoring.Files;

namespace Welvalia.MCom.MComSculi.Impl.Files
{
    public class ESculiCacheFileException : Exception
    {
        public ESculiCacheFileException(string p, Exception exception)
            : base(p, exception)
        {
        }
    }

    internal sealed class SculiCacheFile : MComSculi.Files.ISculiCacheFile
    {
        private const string kLocalSculiCacheRootDirectory = @"\Welvalia\SCULi\Cache";
        private const string kLocalSculiCacheFileSubDirectory = @"\Files\";
        private readonly IMComFile _peerFile;

        public SculiCacheFile(IMComFile peer)
        {
            _peerFile = peer;
            ForceLocalCacheDirectories();
        }

        /// <summary>
        /// CreateDirectory also creates any missing parent folders, so one call builds the whole
        /// nested path.
        /// </summary>
        private void ForceLocalCacheDirectories()
        {
            if (!Directory.Exists(SculiLocalCacheRootDirectory()))
                Directory.CreateDirectory(SculiLocalCacheRootDirectory());
        }

        /// <summary>
        /// The result ends with a backslash, so callers can append the cached file name directly
        /// without adding a separator.
        /// </summary>
        private string SculiLocalCacheRootDirectory()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                   kLocalSculiCacheRootDirectory +
                   kLocalSculiCacheFileSubDirectory;
        }

        /// <summary>
        /// With no peer the file name is empty, and the combined path is the cache folder itself
        /// rather than a file.
        /// </summary>
        private string SculiLocalCacheItemFileName()
        {
            return _peerFile != null ? CachedFileName() : "";
        }

        #region ISculiCacheFile Members

        /// <summary>
        /// Formats the CRC with "X", which is uppercase hex with no leading zeros: a CRC of 255
        /// gives "FF".
        /// </summary>
        public string CachedFileName()
        {
            if (_peerFile != null)
                return _peerFile.FileCrc32.ToString("X");
            else
                throw new ESculiCacheFileException("CachedFileName() result is undefined (no peer is defined).",
                                                   new Exception());
        }

        public bool IsCachedItem()
        {
            try
            {
                // A CRC of 0 counts as not cached, and because && short-circuits, the disk is not
                // checked in that case.
                return _peerFile.FileCrc32 != 0 &&
                       File.Exists(SculiLocalCacheRootDirectory() + SculiLocalCacheItemFileName());
            }
            catch (Exception e)
            {
                Logger.GetInstance().Error(this, "SculiFileCache.IsCachedItem error =" + e);
                throw new ESculiCacheFileException("SculiFileCache.IsCachedItem", e.InnerException);
            }
        }

        public bool CopyFromCache(string sDestFileName)
        {
            try
            {
                // Passing true to File.Copy lets an existing destination file be overwritten.
                File.Copy(SculiLocalCacheRootDirectory() + SculiLocalCacheItemFileName(), sDestFileName, true);
                return true;
            }
            catch (Exception e)
            {
                Logger.GetInstance()
                    .Error(this, "SculiFileCache.CopyFromCache with sDestFileName" + sDestFileName + " error =" + e);
                throw new ESculiCacheFileException("SculiFileCache.CopyFromCache", e.InnerException);
            }
        }

        public bool CopyToCache(string sLocalFileName)
        {
            try
            {
                // Any earlier cached copy with the same CRC name is replaced.
                string dest = SculiLocalCacheRootDirectory() + SculiLocalCacheItemFileName();
                File.Copy(sLocalFileName, dest, true);
                return true;
            }
            catch (Exception e)
            {
                Logger.GetInstance()
                    .Error(this, "SculiFileCache.CopyToCache with sLocalFileName" + sLocalFileName + " error =" + e);
                throw new ESculiCacheFileException("SculiFileCache.CopyToCache", e.InnerException);
            }
        }

        #endregion
    }
}
