// Stand-in for the PrireRen device (the target of the update and option tool, 024): a small device state and the
// answers to the shell commands the tool sends. Files live in a folder that stands for the device's file system.
using System;
using System.Collections.Generic;
using System.Formats.Tar;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace PrirerenDevice
{
    public class Device
    {
        public string Root;
        public int SoftwareVersion = 35;
        public int SerialNumber = 4711;
        public string BootMode = "normal";
        public bool SecureBoot;
        public bool AppsRunning = true;
        public DateTime BootTime = DateTime.Now.AddSeconds(-120);
        public event Action Rebooting;

        // One-time-programmable fuses: the SRK hash the tool compares with, and CFG5 whose bit 1 is the secure-boot fuse.
        public readonly Dictionary<string, string> Fuses = new Dictionary<string, string>
        {
            ["SRK0"] = "0xbfca00f4", ["SRK1"] = "0x8ae40a74", ["SRK2"] = "0x12afc47e", ["SRK3"] = "0x6c2a68b8",
            ["SRK4"] = "0xd9b8e168", ["SRK5"] = "0x347ddaa", ["SRK6"] = "0xfd2359e6", ["SRK7"] = "0x9ac76d24",
        };

        public readonly Dictionary<string, string> Options = new Dictionary<string, string>
        {
            ["opmode"] = "1", ["ophours"] = "1234", ["fuelcons"] = "17", ["fuellevel"] = "80", ["eth-parameters"] = "5 3",
        };

        private static readonly Dictionary<string, string> OptionTexts = new Dictionary<string, string>
        {
            ["opmode"] = "Set operation mode", ["ophours"] = "Set operating hours", ["fuelcons"] = "Set fuel consumption",
            ["fuellevel"] = "Set fuel level", ["eth-parameters"] = "Set Ethernet ping time-out and retries",
        };

        public Device(string root, bool secureBoot)
        {
            Root = Path.GetFullPath(root);
            SecureBoot = secureBoot;
            foreach (var dir in new[] { "tmp", "var/persistent/media", "data/update/incoming/LOCAL_incoming", "var/spool/cron/crontabs",
                                        "var/log", "dev", "usr/local/etc", "usr/local/bin", "data/etc" })
                Directory.CreateDirectory(Local("/" + dir));
            for (int mtd = 2; mtd <= 9; mtd++)
                if (!File.Exists(Local("/dev/mtd" + mtd)))
                    File.WriteAllBytes(Local("/dev/mtd" + mtd), new byte[4096]);   // the flash partitions with their old images
            File.WriteAllText(Local("/data/etc/prireren_settings.xml"), "<settings serial=\"" + SerialNumber + "\" />\n");
        }

        public string Fuse(string name) => name == "CFG5" ? (SecureBoot ? "0x00000002" : "0x00000000") : Fuses[name];

        /// <summary>The device path in the stand-in's folder (/dev/mtdblockN is /dev/mtdN).</summary>
        public string Local(string devicePath) =>
            Path.Combine(Root, devicePath.Trim().Replace("'", "").Replace("\"", "").Replace("/dev/mtdblock", "/dev/mtd").TrimStart('/'));

        /// <summary>Runs one command line as the device's shell would and returns its output.</summary>
        public string Execute(string line, out int status)
        {
            line = line.Trim();
            status = 0;
            Match m;
            // A command substitution is not run here. Value answers it by matching substrings, and
            // a command it does not recognise yields an empty result, unlike a shell, which runs
            // the command.
            if ((m = Regex.Match(line, @"^result=\$\((.*)\)\s*;\s*echo\s+""?result=\$result""?$")).Success)
                return "result=" + Value(m.Groups[1].Value) + "\n";
            if ((m = Regex.Match(line, @"^(.*?)\s*;\s*echo\s+""?result=\$\?""?$")).Success)
            {
                string output = Execute(m.Groups[1].Value, out status);
                return output + "result=" + status + "\n";
            }
            // Any path starting with /usr/local/bin/prireren- counts as present even when the
            // folder has no such file, unlike a real [ -f ] test, which checks the file itself.
            if ((m = Regex.Match(line, @"^\[ -f (\S+) \] && echo ""Exi""""sts"" \|\| echo ""NO""$")).Success)
                return (File.Exists(Local(m.Groups[1].Value)) || m.Groups[1].Value.StartsWith("/usr/local/bin/prireren-") ? "Exists" : "NO") + "\n";
            if (line.Contains(" && "))
            {
                var output = new StringBuilder();
                foreach (string part in line.Split(" && "))
                {
                    output.Append(Execute(part, out status));
                    if (status != 0)
                        break;
                }
                return output.ToString();
            }
            return Command(line, out status);
        }

        // The value a "result=$(…)" command substitution gives.
        private string Value(string command)
        {
            Match m;
            if (command.Contains("software-index.dat")) return SoftwareVersion.ToString();
            if (command.Contains("/proc/uptime")) return (DateTime.Now - BootTime).TotalSeconds.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
            if (command.Contains("lituutil SerialNumber")) return SerialNumber.ToString();
            if (command.Contains("$PRIREREN_BOOT_MODE")) return BootMode;
            if (command.Contains("select op_time")) return Options["ophours"];
            if (command.Contains("select fuel_cons")) return Options["fuelcons"];
            if (command.Contains("select fuel_level")) return Options["fuellevel"];
            if (command.Contains("system.eth_ping_timeout")) return Options["eth-parameters"].Split(' ')[0];
            if (command.Contains("system.eth_ping_max_number_retries")) return Options["eth-parameters"].Split(' ').Last();
            if (command.Contains("system.operation_mode")) return Options["opmode"];
            if (command.Contains("grep -c PrirerenMain")) return AppsRunning ? "2" : "1";
            if ((m = Regex.Match(command, @"^sha1sum (.+?) \|")).Success)
            {
                string file = Local(m.Groups[1].Value);
                return File.Exists(file) ? Convert.ToHexString(SHA1.HashData(File.ReadAllBytes(file))).ToLowerInvariant() : string.Empty;
            }
            if (command.StartsWith("df "))
                return (new DriveInfo(Root).AvailableFreeSpace / 1024).ToString();
            return string.Empty;
        }

        private string Command(string line, out int status)
        {
            status = 0;
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            Match m;
            if ((m = Regex.Match(line, @"^cat /sys/fsl_otp/HW_OCOTP_(\w+)$")).Success)
                return Fuse(m.Groups[1].Value) + "\n";
            if (words[0] == "mv" && words.Length == 3)
            {
                // A wildcard source moves only its first match. A shell would expand every match,
                // and mv would then need a directory target.
                string source = words[1].Contains('*') ? Directory.GetFiles(Path.GetDirectoryName(Local(words[1])), Path.GetFileName(words[1])).FirstOrDefault() : Local(words[1]);
                if (source == null || !File.Exists(source)) { status = 1; return "mv: can't rename '" + words[1] + "': No such file or directory\n"; }
                File.Move(source, Local(words[2]), true);
                return string.Empty;
            }
            if (words[0] == "rm")
            {
                // Only the last word is taken as the pattern, so flags are skipped, but any
                // earlier file names are also ignored. A real rm removes every name it is given.
                string pattern = words.Last();
                foreach (string file in Directory.GetFiles(Path.GetDirectoryName(Local(pattern)), Path.GetFileName(pattern.Trim('\''))))
                    File.Delete(file);
                return string.Empty;
            }
            if (words[0] == "ls")
            {
                string pattern = words[1];
                var found = Directory.GetFiles(Path.GetDirectoryName(Local(pattern)), Path.GetFileName(pattern));
                status = found.Length == 0 ? 1 : 0;
                return string.Concat(found.Select(f => "/" + Path.GetRelativePath(Root, f) + "\n"));
            }
            if (words[0] == "/usr/local/bin/prireren-snapshot")
            {
                string archive = Local("/var/log/prireren-snapshot_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".tgz");
                using (var gzip = new GZipStream(File.Create(archive), CompressionLevel.Optimal))
                    TarFile.CreateFromDirectory(Local("/data/etc"), gzip, false);
                return string.Empty;
            }
            if (words[0] == "flash_eraseall")
            {
                // Erasing here truncates the partition file to zero bytes. On real flash,
                // flash_eraseall keeps the partition at its size with every byte erased to 0xFF.
                File.WriteAllBytes(Local(words[1]), new byte[0]);
                return string.Empty;
            }
            if (words[0] == "flashcp")
            {
                // This is a plain overwrite, so the partition file takes the image's size. On a
                // real device, flashcp writes into a partition of fixed size.
                File.Copy(Local(words[1]), Local(words[2]), true);
                return string.Empty;
            }
            if (words[0] == "prireren-firmware-update")
            {
                string firmware = Options.TryGetValue("gsm_path_firmware", out var path) ? path : string.Empty;
                File.WriteAllText(Local("/tmp/update.log"), File.Exists(Local(firmware))
                    ? "Updating GSMFirmware with " + firmware + "\nUpdating GSMFirmware succeeded\n"
                    : "open firmware file failed: " + firmware + "\n");
                return string.Empty;
            }
            if ((m = Regex.Match(line, @"system\.gsm_path_firmware=(\S+?)/?""'?([^']*)'?$")).Success)
            {
                Options["gsm_path_firmware"] = m.Groups[1].Value + "/" + m.Groups[2].Value;
                return string.Empty;
            }
            if (words[0] == "prireren-stop-applications") { AppsRunning = false; return "==> All PrireRen applications stopped.\n"; }
            if (words[0] == "prireren-start-applications") { AppsRunning = true; return "Starting PrireRen Main Application\n"; }
            if (words[0] == "pkill" && words.Contains("PrirerenMain") && words[1] != "-0") AppsRunning = false;
            if (words[0] == "pkill" && words[1] == "-0") { status = (words[2].Trim('\'') == "PrirerenMain" && AppsRunning) ? 0 : 1; return string.Empty; }
            if (words[0] == "fw_setenv")
            {
                Options["env." + words[1]] = words.Length > 2 ? words[2] : string.Empty;
                return string.Empty;
            }
            if (words[0] == "reboot" || line == "/usr/local/bin/prireren-shutdown -r")
            {
                // Booting into recovery installs the uploaded system update and comes back in normal mode.
                if (Options.Remove("env.bootmode", out var mode) && mode == "recovery")
                    File.Delete(Local("/var/persistent/media/system_update.deb"));
                Rebooting?.Invoke();
                return string.Empty;
            }
            if (words[0] == "prireren-options")
                return "PrireRen options\n" + string.Concat(OptionTexts.Select(o => "  prireren-options-set-" + o.Key + "  " + o.Value + "\n"))
                       + "Exit to main menu.\n";
            if (words[0] == "prireren-options-report")
                return "PrireRen options report\nSerial number: " + SerialNumber + "\nSoftware version: " + SoftwareVersion + "\n"
                       + string.Concat(Options.Where(o => OptionTexts.ContainsKey(o.Key)).Select(o => OptionTexts[o.Key].Substring(4) + ": " + o.Value + "\n"))
                       + new string('#', 74) + "\n";
            if ((m = Regex.Match(line, @"^prireren-options-set-([\w-]+)\s*(.*)$")).Success && OptionTexts.ContainsKey(m.Groups[1].Value))
            {
                Options[m.Groups[1].Value] = m.Groups[2].Value.Trim();
                return OptionTexts[m.Groups[1].Value].Substring(4) + " set to " + m.Groups[2].Value.Trim() + "\n";
            }
            // Stopping daemons, killall, umount, exports, the heartbeat monitor: nothing to do on the stand-in.
            if (new[] { "killall", "pkill", "umount", "export", "lituutil" }.Contains(words[0]) || line.Contains("/init.d/"))
                return string.Empty;
            status = 127;
            return "-sh: " + words[0] + ": not found\n";
        }
    }
}
