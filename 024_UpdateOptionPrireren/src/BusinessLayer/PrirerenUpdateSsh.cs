/*
 * Pushes a single .deb update package to the target over an Ssh connection and sets the device's
 * boot environment to recovery mode before rebooting. UpdateSoftware resolves and checks the
 * package file, opens the connection and, in recovery mode, kills the running update service. It
 * then requires the package to pass the secure-boot version check, but only when
 * IsPrirerenSecureBoot reads the secure-boot fuse as set. The package and any Toby firmware files
 * are each uploaded under a '.tmp' name and then renamed with mv. ConvertHexToBitArray turns the
 * fuse register text into bits for the secure-boot check.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using UpdateOptionPrireren.CommonTools;
using UpdateOptionPrireren.CommonTools.UpdateVersionCheck;
using UpdateOptionPrireren.CommunicationLayer;

namespace UpdateOptionPrireren.BusinessLayer
{
    public class PrirerenUpdateSsh : PrirerenUpdate
    {
        /// <summary>
        /// A new Ssh instance is passed to the base constructor and becomes _prirerenConnection,
        /// the connection used by every call below.
        /// </summary>
        public PrirerenUpdateSsh(string tmpDir, string updateDir, string tobyFirmwareUpdateDir)
            : base(tmpDir, updateDir,tobyFirmwareUpdateDir, new Ssh())
        {
        }

        /// <summary>
        /// Steuert das Entpacken der Update-Datei und Weitergabe der Dateien
        /// an den Communicator. 
        /// </summary>
        public override void UpdateSoftware(PrirerenFirmwareUpdate fwUpdater, bool recoveryMode)
        {           
            // 1. Überprüfen, ob UpdatePackage vorhanden ist
            if (_packageName == string.Empty)
            {
                _packageName = GetPackageName();
            }

            _fipackageName = new FileInfo(_packageName);
            // 2. Überprüfen, ob Update-Datei existiert
            if (!File.Exists(_fipackageName.FullName))
                throw new Exception(Logging.__("_errorFileNotFound") + _fipackageName.Name + " (" + _packageName + ")");
          
            // Connects as root with a timeout argument of 10; success is read back on the next
            // line, not from a return value.
            _prirerenConnection.EstablishConnection(PrirerenConstants.Instance.PrirerenIp, "root", PrirerenConstants.Password, 10);

            if (!_prirerenConnection.IsConnectionEstablished())
            {
                UpdatePrireren.Log("Error: FTP- Connection could not be established!", true, true);
                // The target is rebooted before the exception aborts the update, with the same
                // arguments as after a successful upload.
                _prirerenConnection.RebootTarget(600, true, recoveryMode);
                throw new Exception(Logging.__("_errorEstablishingFTPConnection"));
            }

            if (recoveryMode)
                _prirerenConnection.SendCommand("killall -9 updatesvc");

            // Short-circuit: with the fuse not set, the version checker is never called and any
            // package passes; with it set, IsUpdateForSecureBootValid decides.
            bool allowed = !this.IsPrirerenSecureBoot() || UpdateVersionChecker.IsUpdateForSecureBootValid(this._packageName, false);
            if (!allowed)
                throw new Exception(Logging.__("_errorWrongUpdateImage"));

            string destFile = this.GetDestFile(this._fipackageName.Name);
            // Uploading under '.tmp' and renaming afterwards means system_update.deb only appears
            // once the transfer has reported success.
            if (_prirerenConnection.UpdloadFile(this._packageName, _prirerenConnection.GetFtpDestDir() + "/" + destFile+".tmp"))
            {
                _prirerenConnection.SendCommand("mv " + _prirerenConnection.GetFtpDestDir() + "/" + destFile + ".tmp " + _prirerenConnection.GetFtpDestDir() + "/" + destFile);
                UploadTobyFirmwareFiles();
                // fw_setenv writes the U-Boot environment: the boot counter is reset and the boot
                // mode set to recovery for the reboot below.
                _prirerenConnection.SendCommand("fw_setenv bootcount 0");
                _prirerenConnection.SendCommand("fw_setenv bootmode recovery");
                Console.WriteLine(Logging.__("_infoUpdateComplete"));
                _prirerenConnection.RebootTarget(600, true, recoveryMode);
            }
            else
            {
                // A failed upload aborts before the Toby files, environment changes and reboot, so
                // the target's boot settings stay as they were.
                throw new Exception(Logging.__("_errorFileTransferErroneous") + " " + _fipackageName.Name);
            }
         
        }

        // Überprüft, ob das Secure-Boot fuse aktiv ist (und damit dieses update verwendet werden _muss_)
        private bool IsPrirerenSecureBoot()
        {
            // Any exception from the register reads, from reading CFG5 or from parsing it lands in
            // the catch and yields false, meaning secure boot is treated as off.
            try
            {
                _prirerenConnection.SendAndExpectResponse("cat /sys/fsl_otp/HW_OCOTP_SRK0", "0xbfca00f4");
                _prirerenConnection.SendAndExpectResponse("cat /sys/fsl_otp/HW_OCOTP_SRK1", "0x8ae40a74");
                _prirerenConnection.SendAndExpectResponse("cat /sys/fsl_otp/HW_OCOTP_SRK2", "0x12afc47e");
                _prirerenConnection.SendAndExpectResponse("cat /sys/fsl_otp/HW_OCOTP_SRK3", "0x6c2a68b8");
                _prirerenConnection.SendAndExpectResponse("cat /sys/fsl_otp/HW_OCOTP_SRK4", "0xd9b8e168");
                _prirerenConnection.SendAndExpectResponse("cat /sys/fsl_otp/HW_OCOTP_SRK5", "0x347ddaa");
                _prirerenConnection.SendAndExpectResponse("cat /sys/fsl_otp/HW_OCOTP_SRK6", "0xfd2359e6");
                _prirerenConnection.SendAndExpectResponse("cat /sys/fsl_otp/HW_OCOTP_SRK7", "0x9ac76d24");
                _prirerenConnection.SendCommand("cat /sys/fsl_otp/HW_OCOTP_CFG5");
                var hwOcotpCfg5 = _prirerenConnection.GetResponse(10);

                // The '0x' prefix and newline are stripped so only hex digits reach the parser;
                // any other leftover character makes byte.Parse throw.
                var bits = ConvertHexToBitArray(hwOcotpCfg5.Replace("0x", "").Replace("\n", ""));
                // Bits are stored four per digit, most significant first, so index Length-2 is the
                // 2-valued bit of the last digit: '...2' gives 0,0,1,0 and true, '...1' gives
                // false.
                return bits[bits.Length-2]; // second-from-end bit is the secure-boot fuse
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Expands each hex digit into four bits, most significant first, so 'A5' gives
        /// 1,0,1,0,0,1,0,1. A null input returns null, an empty string gives a zero-length array,
        /// and a non-hex character throws.
        /// </summary>
        public static BitArray ConvertHexToBitArray(string hexData)
        {
            if (hexData==null)
                return null;

            BitArray ba = new BitArray(4 * hexData.Length);
            for (int i = 0; i < hexData.Length; i++)
            {
                byte b = byte.Parse(hexData[i].ToString(), NumberStyles.HexNumber);
                for (int j = 0; j < 4; j++)
                {
                    ba.Set(i * 4 + j, (b & (1 << (3 - j))) != 0);
                }
            }
            return ba;
        }

        private void UploadTobyFirmwareFiles()
        {
            string[] files = GetTobyFirmwareFileNames();
            if ((files==null)||(files.Length==0))
                return;

            foreach (var file in files)
            {
                var fo=new FileInfo(file);
                // Uses the same .tmp-then-mv pattern as the package; a file whose upload fails is
                // skipped and not logged as found.
                if (_prirerenConnection.UpdloadFile(file, _prirerenConnection.GetFtpDestDir() + "/" + fo.Name+".tmp"))
                {
                    _prirerenConnection.SendCommand("mv " + _prirerenConnection.GetFtpDestDir() + "/" + fo.Name + ".tmp  " + _prirerenConnection.GetFtpDestDir() + "/" + fo.Name);
                    UpdatePrireren.Log(string.Format(Logging.__("_tobyFirmwareUpdateFilesFound"),file), true, true);
                }
            }
            // Logged once whenever the list was non-empty, even if no upload succeeded.
            UpdatePrireren.Log(Logging.__("_warningTobyFirmwareUpdate"), true, true);
        }

        private string GetDestFile(string packageFileName)
        {
            // The target name is fixed, whatever the local package is called.
            return "system_update.deb";
        }

        public override bool IsFileNameOK(string fileName)
        {
            // Prüfung des letzten Zeichens im Dateinamen
            Match match = Regex.Match(fileName, @".deb$", RegexOptions.IgnoreCase);
            // Matches any character followed by 'deb' at the end, ignoring case, so 'update.DEB'
            // is accepted.
            return match.Success;
        }
    }
}
