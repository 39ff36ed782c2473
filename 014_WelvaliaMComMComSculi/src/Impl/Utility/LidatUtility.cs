/*
 * Locates the local files needed for token certificates used with the VPN, and converts
 * certificate descriptions between the connection layer's and the COM layer's types. The path
 * helpers return a full path when the file exists and an empty string otherwise. The command
 * builders join the VPN executable path, read from the registry, with one of the two PKCS#11
 * module paths. The two converters copy the same ten properties in opposite directions.
 */
using System;
using System.IO;
using Welvalia.MCom.Connection;
using Welvalia.MCom.MComSculi.Connection;
using Welvalia.MCom.MComSculi.Impl.Connection;
using Microsoft.Win32;


namespace Welvalia.MCom.MComSculi.Impl.Utility
{
    public static class LidatUtility
    {
        public static string GetPathToGemaltoDll()
        {
            // Looks only under the 32-bit Program Files folder.
            var programFilesx86Path = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
            var gemaltoDll = programFilesx86Path + @"\gemalto\DotNet PKCS11\gtop11dotnet.dll";
            if (File.Exists(gemaltoDll))
            {
                return gemaltoDll;
            }

            return "";
        }


        public static string GetPathToAladdinDll()
        {
            // Looks only in the Windows system folder.
            var systemPath = Environment.GetFolderPath(Environment.SpecialFolder.System);
            var aladdinDll = systemPath + @"\eTPKCS11.dll";
            if (File.Exists(aladdinDll))
            {
                return aladdinDll;
            }

            return "";

        }

        private static string GetPathToOpenVpnExe()
        {
            var vpnPath = ReadVpnBinPath();
            if (File.Exists(vpnPath))
            {
                return vpnPath;
            }

            return "";
        }



        public static string GetCommandForGemaltoToken()
        {
            var vpnPath = GetPathToOpenVpnExe();
            // The verbatim literal adds a closing quote, the option, and an opening quote. Paths A
            // and B therefore give A" --show-pkcs11-ids "B, and wrapping the result in one outer
            // pair of quotes quotes both paths. A missing file leaves its part empty.
            return vpnPath + @""" --show-pkcs11-ids """ + GetPathToGemaltoDll();
        }

        public static string GetCommandForAladdinToken()
        {
            var vpnPath = GetPathToOpenVpnExe();
            return vpnPath + @""" --show-pkcs11-ids """ + GetPathToAladdinDll();
        }

        private static string ReadVpnBinPath()
        {
            string path = "";
            RegistryKey key;
            // Opened read-only under HKEY_LOCAL_MACHINE. A missing key leaves path empty.
            key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\OpenVPN", false);
            if (key != null)
            {
                // A missing exe_path value gives null. File.Exists returns false for null, so the
                // caller still returns an empty string.
                path = (string)key.GetValue("exe_path");
            }
            return path;
        }



        public static IMComSculiCertificate ConvertCertificateToSculiCertificate(ICertificateToken certificate)
        {

            // Values are copied unchanged into a new COM-side certificate object.
            MComSculiCertificate sculiToken = new MComSculiCertificate()
                {
                    Subject = certificate.Subject,
                    Thumb = certificate.Thumb,
                    TokenName = certificate.TokenName,
                    TokenType = certificate.TokenType,
                    TokenSerialNumber = certificate.TokenSerialNumber,
                    TokenSerializedId = certificate.TokenSerializedId,
                    DateFrom = certificate.DateFrom,
                    DateTo = certificate.DateTo,
                    Issuer = certificate.Issuer,
                    IsActiveCertificate = certificate.IsActiveCertificate
                };
            return sculiToken;
        }


        public static ICertificateToken ConvertCertificateToMcomCertificate(IMComSculiCertificate certificate)
        {

            // Mirrors the converter above, building the connection layer's CertificateToken from
            // the COM-side properties.
            ConnectionLayer.Internal.LidatConnection.CertificateToken sculiToken = new ConnectionLayer.Internal.LidatConnection.CertificateToken()
            {
                Subject = certificate.Subject,
                Thumb = certificate.Thumb,
                TokenName = certificate.TokenName,
                TokenType = certificate.TokenType,
                TokenSerialNumber = certificate.TokenSerialNumber,
                TokenSerializedId = certificate.TokenSerializedId,
                DateFrom = certificate.DateFrom,
                DateTo = certificate.DateTo,
                Issuer = certificate.Issuer,
                IsActiveCertificate = certificate.IsActiveCertificate
            };
            return sculiToken;
        }
    }
}
