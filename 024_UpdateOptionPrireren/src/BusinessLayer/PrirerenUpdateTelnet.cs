/*
 * Installs a zip release package on the target through a Telnet shell plus a separate FTP client,
 * flashing raw images onto MTD partitions. UpdateSoftware first requires a component list inside
 * the zip and reads it as XML. Unless some CopyFrom entry contains '_R', it hands off to the base
 * class's incremental update. For a release update it extracts the eight known images and checks
 * their SHA1 sums against the list, then connects and optionally asks the user to confirm. It may
 * run the firmware updater, stops applications and daemons, flashes each image in order and
 * reboots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using UpdateOptionPrireren.CommunicationLayer;
using UpdateOptionPrireren.CommonTools;
using System.Xml;

namespace UpdateOptionPrireren.BusinessLayer
{
    /// <summary>
    /// Update variant for zip packages; it drives the target with shell commands over Telnet and
    /// keeps a separate FtpClient for file transfer.
    /// </summary>
    public class PrirerenUpdateTelnet : PrirerenUpdate
    {
        public PrirerenUpdateTelnet(string tmpDir, string updateDir, string tobyFirmwareUpdateDir): base(tmpDir, updateDir,tobyFirmwareUpdateDir, new Telnet())
        {
        }

        /// <summary>
        /// Steuert das Entpacken der Update-Datei und Weitergabe der Dateien
        /// an den Communicator. 
        /// </summary>
        public override void UpdateSoftware(PrirerenFirmwareUpdate fwUpdater, bool recoveryMode)
        {
            // Recreates the Telnet and FTP helpers if either field is null, so both objects exist
            // for the steps below.
            if (_prirerenConnection == null)
                _prirerenConnection = new Telnet();

            if (_ftpPrireren == null)
                _ftpPrireren = new FtpClient();
            
            bool bFwUpdateDone = false;

            // 1. Überprüfen, ob UpdatePackage vorhanden ist
            if (_packageName == string.Empty)
            {
                _packageName = GetPackageName();
            }

            _fipackageName = new FileInfo(_packageName);
            // 2. Überprüfen, ob Update-Datei existiert
            if (!File.Exists(_fipackageName.FullName))
                throw new Exception(Logging.__("_errorFileNotFound") + _fipackageName.Name + " (" + _packageName + ")");

            // 3. check ob Update-Datei die Datei "component.list" enthält
            string resp;
            // Only entry names are read here; a file that cannot be opened or is not a valid zip
            // is reported as the inappropriate-file error with the original message appended.
            bool bComponentListFound = false;
            try
            {
                var zipInputStream = new ZipInputStream(File.OpenRead(_fipackageName.FullName));
                ZipEntry ze;
                while ((ze = zipInputStream.GetNextEntry()) != null)
                {
                    // Names are compared exactly, including case and any folder prefix stored in
                    // the zip.
                    if (ze.Name.Equals(ComponentListName))
                        bComponentListFound = true;
                }
                zipInputStream.Close();
            }
            catch (Exception e)
            {
                throw new Exception(Logging.__("_errorInappropriateUpdateFile") + "\n" + e.Message);
            }
            if (!bComponentListFound)
                throw new Exception(Logging.__("_errorInappropriateUpdateFile"));
            
            // 5. Entpacken der diversen Dateien
            var fzipInstall = new FastZip();
            // Only entries matching ComponentListName as a filter are extracted now; the images
            // are extracted one by one later, after the list has been checked.
            fzipInstall.ExtractZip(_fipackageName.FullName, _tmpDir, ComponentListName);

            // 6. Auslesen der COmponent.list (welche Teile sind als update vorhanden)
            XmlDocument xmlComponentList = new XmlDocument();
            if (_tmpDir != null)
            {
                try
                {
                    // Loaded from a fixed 'component.list' path joined with a backslash, so the
                    // extracted entry must carry that name.
                    xmlComponentList.Load(_tmpDir + "\\component.list");
                }
                catch (Exception e)
                {
                    throw new Exception(Logging.__("_errorParsingComponentList") + _fipackageName.Name + "\n" + e.Message);
                }
            }
            else
            {
                throw new Exception(Logging.__("_errorAppDirCorrupt"));
            }

            // The list is expected to hold a Files element whose children each carry CopyFrom and
            // FileSignature, plus an optional Version that is only logged.
            XmlElement root = xmlComponentList.DocumentElement;
            XmlElement files = root["Files"];
            XmlElement version = root["Version"];

            if (version != null)
            {
                string tmpVer = version.InnerText;
                UpdatePrireren.Log(Logging.__("_infoUpdateInfo") + " " + tmpVer, true, true);
            }

            bool bReleaseUpdate = false;
            // A single CopyFrom containing '_R' anywhere makes the whole package a release update;
            // otherwise IncrementalUpdate handles it and nothing below runs.
            foreach (XmlNode childNode in files.ChildNodes)
            {
                if (childNode["CopyFrom"].InnerText.Contains("_R"))
                    bReleaseUpdate = true;
            }

            if (!bReleaseUpdate)
            {
                IncrementalUpdate();
            }
            else
            {
                // 8. Überprüfung ob alle benötigten Files am Prireren vorhanden sind.
                bool bUpdateReleaseListOK = CheckRecoveryFileList(files);

                // 9. Fehlermeldung falls nicht Datei aus update gelesen werden kann!
                if (!bUpdateReleaseListOK)
                    throw new Exception(Logging.__("_errorReleaseFileIncomplete"));

                // 11. aus den Daten in .list (im Unterelement "Files") die .bin entpacken...
                if (bUpdateReleaseListOK)
                {
                    // 11.1 Aus component.list die Liste der zu entpackenden bin-Files einlesen
                    int userLogCnt = 1;
                    // Entries whose CopyFrom is not one of the eight image names are ignored. The
                    // progress counter still divides by the total child count, so with ten entries
                    // the user sees 1/10 up to 8/10.
                    foreach (XmlNode childNode in files.ChildNodes)
                    {
                        string fileName = childNode["CopyFrom"].InnerText;
                        if (fileName.Equals(_bootloaderRFilename) ||
                            fileName.Equals(_kernelfsRFilename) ||
                            fileName.Equals(_rootfsRFilename) ||
                            fileName.Equals(_appfsRFilename) ||
                            fileName.Equals(_bootloaderNFilename) ||
                            fileName.Equals(_kernelfsNFilename) ||
                            fileName.Equals(_rootfsNFilename) ||
                            fileName.Equals(_appfsNFilename))
                        {
                            // 11.2 entpacken des aktuellen Files
                            UpdatePrireren.Log(Logging.__("_infoExtracting") + fileName, false, true);
                            UpdatePrireren.Log(Logging.__("_infoUserExtracting") + (userLogCnt++) + "/" + files.ChildNodes.Count, true, true);
                            // Each extraction reopens the zip with the file name as filter; the
                            // file must then exist in the temp dir before its expected signature
                            // is recorded, and a repeated CopyFrom makes Dictionary.Add throw.
                            fzipInstall.ExtractZip(_fipackageName.FullName, _tmpDir, fileName);
                            // 11.3 Überprüfung ob File erfolgreich entpackt wurde
                            if (!File.Exists(_tmpDir + "\\" + fileName))
                                throw new Exception(Logging.__("_errorFileInCLNotExists") + fileName);
                            // 11.4 hinzufügen der Daten des Files zur Checksum- Dictionary-Liste
                            _extractedChecksumsDictionary.Add(fileName, childNode["FileSignature"].InnerText);                            
                        }
                    }

                    UpdatePrireren.Log("\n", true, true);

                    // 12. überprüfen ob alle erwarteten files vorhanden sind und Checksummen und Filegrössen errechnen
                    String[] tmpbinFiles = Directory.GetFiles(_tmpDir, "*.bin");
                    foreach (string fileString in tmpbinFiles)
                    {
                        FileStream fileStream = new FileStream(fileString, FileMode.Open, FileAccess.Read, FileShare.Read);

                        FileInfo fi = new FileInfo(fileString);
                        string fileName = Path.GetFileName(fileString);
                        _calculatedChecksumsDictionary.Add(fileName, Crypto.SHA1Checksum(fileStream));
                        _fileSizesDictionary.Add(fileName, fi.Length);
                        fileStream.Close();
                    }

                    // 13. Checksummen vergleich (Liste aus .packet mit berechneten Werten)
                    foreach (KeyValuePair<string, string> kvp in _extractedChecksumsDictionary)
                    {
                        string itemVal = string.Empty;
                        bool checksumFound = true;
                        checksumFound = _calculatedChecksumsDictionary.TryGetValue(kvp.Key, out itemVal);
                        if (checksumFound)
                        {
                            if (!itemVal.Equals(kvp.Value))
                                throw new Exception(Logging.__("_errorPackageCorrupt") + kvp.Key);
                        }
                    }
          
                    // 15. Ping-Verbdindung zum Prireren überprüfen
                    if (!Ping.VerifyTargetConnection(PrirerenConstants.Instance.PrirerenIp, 40, false, true, false))
                        throw new System.Exception(Logging.__("_errorConnectionBroken") + " UpdateSoftware");                    

                    // **********************************************************************
                    // jetzt wird die Verbindung zum Prireren aufgebaut und die notwendigen schritte begonnen
                    UpdatePrireren.Log(Logging.__("_infoCommunicationEstablishing"), false, true);
                    _prirerenConnection.EstablishConnection(PrirerenConstants.Instance.PrirerenIp, "root", PrirerenConstants.Password, 40);
                    if (!_prirerenConnection.IsConnectionEstablished())
                        throw new Exception(Logging.__("_errorEstablishingTelnetConnection"));

                    // Überprüfung ob Ziel im normalen Betriebsmodus ist...
                    if (!_prirerenConnection.VerifyTargetNormalMode())
                        throw new Exception(Logging.__("_errorOperationMode"));

                    _prirerenConnection.WaitForPrireren(80, Logging.__("_waitForPrireren"));

                    UpdatePrireren.Log(Logging.__("_infoCommunicationSetUp"), false, true);
                    UpdatePrireren.Log("\n", true, true);

                    if (_requireUserInput)
                    {
                        UpdatePrireren.Log(Logging.__("_infoStartUpdate"), true, true);
                        // Only 'ok', in any letter case, continues; any other input reboots the
                        // target and aborts.
                        if (!Console.ReadLine().ToLower().Equals("ok"))
                        {
                            _prirerenConnection.RebootTarget(180, true, false);
                            throw new Exception(Logging.__("_errorUpdateCanceled"));
                        }
                    }

                    if (fwUpdater != null)
                    {
                        try
                        {
                            // The command echoes "Exi""sts", which the shell joins into Exists, so
                            // the expected text appears only in the command's output and never in
                            // the echoed command line.
                            _prirerenConnection.SendAndExpectResponse("[ -f /usr/local/bin/prireren-firmware-update ] && echo \"Exi\"\"sts\" || echo \"NO\"", "Exists");
                            UpdatePrireren.Log(Logging.__("_firmwareScriptsExists"), false, true);

                            // grep -c also counts its own process, whose command line contains
                            // PrirerenMain, so a count above 1 means the application is running.
                            // The response must be a bare number, or Convert.ToInt32 throws and
                            // the catch skips the firmware step.
                            _prirerenConnection.SendCommand("result=$(ps | grep -c PrirerenMain  | awk '{ print $1 }') ; echo \"result=$result\"");
                            resp = _prirerenConnection.GetResponse(20);
                            int cnt = Convert.ToInt32(resp);
                            if (cnt > 1)
                            {
                                UpdatePrireren.Log(Logging.__("_errorPrireRenRunning"), false, true);
                                bFwUpdateDone = true;
                            }
                            else
                            {
                                UpdatePrireren.Log(Logging.__("_errorPrireRenNotRunning"), false, true);
                            }
                        }
                        catch (Exception e)
                        {
                            UpdatePrireren.Log("Exception in Check-Firmware " + e?.Message, false, true);
                            bFwUpdateDone = false;
                        }

                        // The firmware updater runs only when the script exists and the
                        // application is running; _bFirmwareUpdateExecuted records that it ran.
                        if (bFwUpdateDone)
                        {
                            fwUpdater.UpdateFirmware(PrirerenConstants.FirmwarePostAction.None);
                            _bFirmwareUpdateExecuted = true;
                            Console.WriteLine(Logging.__("_FirmwareReadyContinueWithUpdate"));
                        }
                    }

                    // 16. PrireRen-Protokoll-Applikationen beenden...
                    UpdatePrireren.Log(Logging.__("_infoStoppingApplications"), true, true);
                    // Waits for the stop script's completion message, with a timeout argument of
                    // 45.
                    _prirerenConnection.SendAndExpectResponse("prireren-stop-applications", "==> All PrireRen applications stopped.",45);
                                        
                    // pkill -0 sends no signal and exits 0 if a PrirerenMain exists, 1 if none.
                    // Trace: a first '0' sends SIGINT, turns the heartbeat monitor off and leaves
                    // chkcount at 1; a following '1' sets bOK. Two '0' answers end the loop with
                    // bOK false and abort; a null answer aborts at once.
                    uint chkcount = 2;
                    bool bOK = false;
                    while (chkcount > 0)
                    {
                        _prirerenConnection.SendCommand("pkill -0 PrirerenMain; echo result=$?");
 
                        resp = _prirerenConnection.GetResponse(10);

                        if (resp != null && resp.Equals("0"))
                        {
                            _prirerenConnection.SendCommand("pkill -INT PrirerenMain && lituutil HeartBeatMon off");
                            bOK = false;
                            chkcount--;
                        }
                        else if (resp != null && resp.Equals("1"))
                        {
                            bOK = true;
                            break;
                        }
                        else if (resp == null)
                            throw new Exception(Logging.__("_errorTelnetGettingAppStatus"));
                        else
                            chkcount--;
                    }
                    
                    if (!bOK)
                        throw new Exception(Logging.__("_errorAppsNotStopable"));

                    // 19. kill daemons 
                    UpdatePrireren.Log(Logging.__("_infoStoppingProcesses"), true, true);
                    // Services that have init scripts are stopped through those scripts, and the
                    // PPP and GPS daemons are killed by name, all before the FTP session opens.
                    StopProcess("LoopPTY", "/usr/local/etc/init.d/S67looppty");
                    StopProcess("DBus", "/usr/local/etc/init.d/S60dbus");
                    StopProcess("DNSMasq", "/usr/local/etc/init.d/S65dnsmasq");                   
                    StopProcess("Cron", "/etc/init.d/S30crond");
                    KillProcess("PPPDaeomon", "pppd");
                    KillProcess("GPS Daemon", "gpsd");
                    

                    // The FTP session uses the Telnet connection's destination directory; if it
                    // fails, the target is rebooted before the update aborts.
                    _ftpPrireren.EstablishConnection(PrirerenConstants.Instance.PrirerenIp, "root", PrirerenConstants.RootPasswordCipher, _prirerenConnection.GetFtpDestDir(), 40);

                    if (!_ftpPrireren.connectionEstablished)
                    {
                        UpdatePrireren.Log("Error: FTP- Connection could not be established!", true, true);
                        _prirerenConnection.RebootTarget(180, true, false);
                        throw new Exception(Logging.__("_errorEstablishingFTPConnection"));
                    }
          
                    string processName;

                    processName = string.Empty;
                    processName = "Teleservice Manager";                    
                    UpdatePrireren.Log(Logging.__("_infoStoppingProcess") + processName, true, true);
                    _prirerenConnection.SendCommand("killall TeleserviceManager");
            

                    // 21. update components und update software incl. Plausi...
                    string[] cFiles = { _bootloaderRFilename, _kernelfsRFilename, _rootfsRFilename, _appfsRFilename, _bootloaderNFilename, _kernelfsNFilename, _rootfsNFilename, _appfsNFilename };
                    string[] sDirs = { "/dev/mtd2", "/dev/mtd3", "/dev/mtd4", "/dev/mtd5", "/dev/mtd6", "/dev/mtd7", "/dev/mtd8", "/dev/mtd9" };
                    UpdatePrireren.Log(Logging.__("_infoUpdatingRecovery"), true, true);

                    for (int i = 0; i < cFiles.Length; i++)
                    {
                        // The '/8' is written out by hand and matches the array length.
                        UpdatePrireren.Log(Logging.__("_infoUpdatingComponentXofY") + (i + 1) + "/8", true, true);

                        // A failed flash reboots and aborts at once, leaving the later partitions
                        // with their previous content.
                        if (!FlashUpdate(cFiles[i], sDirs[i]))
                        {
                            _prirerenConnection.RebootTarget(180, true, false);
                            throw new Exception(Logging.__("_errorFileSystemUpdateFailed"));
                        }

                        // After index 3 the four recovery images are done, and logging switches to
                        // the normal set.
                        if (i == 3)
                        {
                            UpdatePrireren.Log("\n", true, true);
                            UpdatePrireren.Log(Logging.__("_infoUpdatingNormal"), true, true);
                        }
                    }

                    Console.WriteLine(Logging.__("_infoUpdateComplete"));

                    // The final reboot, with a timeout argument of 600, comes only after all eight
                    // images are flashed.
                    _prirerenConnection.RebootTarget(600, true, false);
                }
            }
        }

        public override bool IsFileNameOK(string fileName)
        {
            // Prüfung des letzten Zeichens im Dateinamen
            Match match = Regex.Match(fileName, @".zip$", RegexOptions.IgnoreCase);
            // Matches any character followed by 'zip' at the end, ignoring case, so 'update.ZIP'
            // is accepted.
            return match.Success;
        }
    }
}
