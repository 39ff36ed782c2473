using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace UpdateOptionPrireren.CommonTools
{
    /// <summary>
    /// Device addresses and password cipher texts. No address or cipher text is fixed in the code: they are
    /// read from the Parameter entries (Name, Value) of UpdateOptionConfiguration.xml beside the program.
    /// Password holds the decrypted password of the current connection.
    /// </summary>
    public class PrirerenConstants
    {
        public enum FirmwarePostAction
        {
            None,
            Reboot,
            StartApp
        }

        public static string Password = null;
        public static string PrirerenAutoIp = null;

        public static string PrirerenIpNormal = ReadValue("PrirerenIp");
        public static string PrirerenIpRecovery = ReadValue("PrirerenRecoveryIp");
        public static string Prireren3MainPasswordCipher = ReadValue("Prireren3MainPasswordCipher");
        public static string RootPasswordCipher = ReadValue("RootPasswordCipher");

        public static readonly PrirerenConstants Instance = new PrirerenConstants();

        public string PrirerenIp { get; set; } = PrirerenIpNormal;

        private static string ReadValue(string name)
        {
            string appDir = Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory);
            XElement xml = XElement.Load(Path.Combine(appDir, "UpdateOptionConfiguration.xml"));

            return xml.Elements("Parameter").Where(m => (string)m.Element("Name") == name)
                      .Select(m => (string)m.Element("Value")).FirstOrDefault();
        }
    }
}
