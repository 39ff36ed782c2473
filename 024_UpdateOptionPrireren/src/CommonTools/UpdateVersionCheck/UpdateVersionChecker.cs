using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using SharpCompress.Compressors.Xz;

namespace UpdateOptionPrireren.CommonTools.UpdateVersionCheck
{
    /// <summary>
    /// Rule: a system update (a Debian package, .deb) may be installed on a device whose secure-boot fuse is
    /// set only when the Version in the package's control file is MinSecureBootVersion (3.0) or newer; older
    /// packages (the 2.x updates of the L3 line) are refused. A file that is not a Debian package with a
    /// readable version is an error, not a "no".
    /// </summary>
    public static class UpdateVersionChecker
    {
        public static readonly Version MinSecureBootVersion = new Version(3, 0);

        public static bool IsUpdateForSecureBootValid(string packagePath, bool verbose)
        {
            Version version = ReadPackageVersion(packagePath);

            if (verbose)
                UpdatePrireren.Log("Update package version: " + version, true, true);

            return version >= MinSecureBootVersion;
        }

        // A .deb is an ar archive ("!<arch>\n", then 60-byte member headers) holding control.tar[.gz|.xz].
        private static Version ReadPackageVersion(string packagePath)
        {
            using (var reader = new BinaryReader(File.OpenRead(packagePath), Encoding.ASCII))
            {
                if (Encoding.ASCII.GetString(reader.ReadBytes(8)) != "!<arch>\n")
                    throw new Exception(Logging.__("_errorInappropriateUpdateFile") + " " + packagePath);

                byte[] header;
                while ((header = reader.ReadBytes(60)).Length == 60)
                {
                    string name = Encoding.ASCII.GetString(header, 0, 16).Trim().TrimEnd('/');
                    long size = long.Parse(Encoding.ASCII.GetString(header, 48, 10).Trim());
                    byte[] member = reader.ReadBytes((int)size);
                    if (size % 2 == 1)
                        reader.ReadByte();

                    if (name == "control.tar" || name == "control.tar.gz" || name == "control.tar.xz")
                    {
                        Stream tar = new MemoryStream(member);
                        if (name.EndsWith(".gz"))
                            tar = new GZipInputStream(tar);
                        else if (name.EndsWith(".xz"))
                            tar = new XZStream(tar);
                        return ReadControlVersion(tar, packagePath);
                    }
                }
            }
            throw new Exception(Logging.__("_errorInappropriateUpdateFile") + " " + packagePath);
        }

        private static Version ReadControlVersion(Stream tar, string packagePath)
        {
            using (var archive = new TarInputStream(tar, Encoding.UTF8))
            {
                TarEntry entry;
                while ((entry = archive.GetNextEntry()) != null)
                {
                    if (entry.Name.TrimStart('.', '/') != "control")
                        continue;

                    var control = new MemoryStream();
                    archive.CopyEntryContents(control);
                    // Version: [epoch:]upstream[-revision]; the leading numbers of upstream are compared.
                    Match m = Regex.Match(Encoding.UTF8.GetString(control.ToArray()), @"^Version:\s*(?:\d+:)?(\d+(?:\.\d+)*)", RegexOptions.Multiline);
                    if (m.Success)
                        return new Version(m.Groups[1].Value.Contains(".") ? m.Groups[1].Value : m.Groups[1].Value + ".0");
                }
            }
            throw new Exception(Logging.__("_errorInappropriateUpdateFile") + " " + packagePath);
        }
    }
}
