/*
 * These xUnit tests drive the UpdatePrireren tool and the telnet updater against StandInDevice,
 * which each test starts with flags such as --no-ssh, --version or --secure-boot and then inspects
 * through its Root folder and its Logged check. All tests sit in the "UpdatePrireren" collection,
 * so xUnit runs them one after another, and ByNameOrderer fixes their order within the class. Tool
 * and TelnetUpdater build fresh objects for each test, but Tool also writes
 * StandInDevice.LastTool, which is static state shared across tests. The RebootFact tests cover
 * flashing and reboot paths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using UpdateOptionPrireren;
using UpdateOptionPrireren.BusinessLayer;
using UpdateOptionPrireren.CommonTools;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

namespace UpdateOption.Tests
{
    /// <summary>
    /// Runs the tests by name: the telnet-only device (A_…) before the SSH device (B_…), because once the tool has
    /// spoken SSH it no longer falls back to telnet in that process.
    /// </summary>
    public class ByNameOrderer : ITestCaseOrderer
    {
        /// <summary>
        /// Names compare as text, so A1 to A4 come before B1 to B8, but a test named A10 would sort
        /// between A1 and A2.
        /// </summary>
        public IEnumerable<T> OrderTestCases<T>(IEnumerable<T> testCases) where T : ITestCase
        {
            return testCases.OrderBy(t => t.TestMethod.Method.Name);
        }
    }

    /// <summary>
    /// The device jobs of the update and option tool against the stand-in device (stubs/PrirerenDevice).
    /// </summary>
    [Collection("UpdatePrireren")]
    [TestCaseOrderer("UpdateOption.Tests.ByNameOrderer", "UpdateOption.Tests")]
    public class DeviceJobTests
    {
        private static UpdatePrireren Tool()
        {
            // cmdMode only serves as the ref argument the constructor requires; its value
            // afterwards is never read here.
            bool cmdMode = false;
            var tool = new UpdatePrireren(new[] { "-u" }, ref cmdMode);
            // The finder is stopped right after construction, and B1 then checks that
            // PrirerenAutoIp is still null.
            tool.StopDeviceFinder();
            // Each new tool replaces the previous one here, so StandInDevice.LastTool only ever
            // holds the tool built most recently.
            StandInDevice.LastTool = tool;
            return tool;
        }

        private static string TempFolder()
        {
            // The "N" format gives 32 hex digits with no hyphens, so every call makes a new empty
            // folder; nothing here deletes these folders.
            string folder = Path.Combine(Path.GetTempPath(), "update-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        private static PrirerenUpdateTelnet TelnetUpdater(string package)
        {
            // PrirerenConstants.Password is static, so setting it here also changes it for every
            // later test in the process.
            PrirerenConstants.Password = Crypto.DecryptPassword(PrirerenConstants.RootPasswordCipher);
            // Each of the three constructor arguments gets its own new folder, so they never share
            // leftover files.
            var updater = new PrirerenUpdateTelnet(TempFolder(), TempFolder(), TempFolder());
            updater.SetPackageName(package);
            updater.SetUserReqInput(false);
            return updater;
        }

        [RebootFact]
        public void A1_TelnetReleaseUpdate_FlashesEveryImageAfterItsChecksum()
        {
            StandInDevice.Start("--no-ssh");

            TelnetUpdater(Packages.Release).UpdateSoftware(null, false);

            using (var zip = ZipFile.OpenRead(Packages.Release))
            {
                // The expected bytes come straight from the package entry and are compared with
                // the file the device wrote at dev/mtd9 under Root.
                var image = zip.GetEntry("sysupgrade_APPFS_N.bin").Open();
                var content = new MemoryStream();
                image.CopyTo(content);
                Assert.Equal(content.ToArray(), File.ReadAllBytes(Path.Combine(StandInDevice.Root, "dev/mtd9")));
            }
            // The loader image is checked only through the device log, by the exact flashcp
            // command line with mtd2 as its target.
            Assert.True(StandInDevice.Logged("flashcp /tmp/'sysupgrade_LOADER_R.bin' '/dev/mtd2'"));
        }

        [RebootFact]
        public void A2_TelnetReleaseUpdate_RefusesAnImageWhoseChecksumDiffers()
        {
            string corrupt = Path.Combine(TempFolder(), "fullupdate_corrupt.zip");
            File.Copy(Packages.Release, corrupt);
            using (var zip = ZipFile.Open(corrupt, ZipArchiveMode.Update))
            {
                // Replacing the kernel entry with 16 zero bytes keeps its name but changes its
                // content, so its checksum no longer matches.
                var entry = zip.GetEntry("sysupgrade_KERNEL_R.bin");
                entry.Delete();
                using (var writer = zip.CreateEntry("sysupgrade_KERNEL_R.bin").Open())
                    writer.Write(new byte[16], 0, 16);
            }

            // Assert.Throws needs the exact type Exception, so a subclass such as IOException
            // would fail this test.
            var error = Assert.Throws<Exception>(() => TelnetUpdater(corrupt).UpdateSoftware(null, false));

            Assert.Contains("corrupt", error.Message);
            Assert.Contains("sysupgrade_KERNEL_R.bin", error.Message);
        }

        [Fact]
        public void A3_OptionList_OnOldTelnetSoftware_ReleasesTheBusyFlag()
        {
            StandInDevice.Start("--no-ssh --version 25");
            var tool = Tool();

            // Old software version 25 yields an empty option list, yet the busy flag must be
            // cleared and a following command must still succeed.
            Assert.Empty(tool.GetAvailableOptions());
            Assert.False(tool.AvailableOptionsExecuting());
            Assert.True(tool.ExecuteCmdOnPrireRen("prireren-options-set-opmode 2", "set to"));
        }

        [Fact]
        public void A4_Telnet_AnyResponse_GivesTheAnswerOnTheScreen()
        {
            StandInDevice.Start("--no-ssh --version 25");
            var telnet = new UpdateOptionPrireren.CommunicationLayer.Telnet();
            // The last argument, 10, is a timeout; the user name and password are whatever the
            // device accepts.
            telnet.EstablishConnection("127.0.0.2", "root", "any", 10);

            // The shell prints "result=" followed by the stored index, and the test expects only
            // the bare value, "25", back.
            telnet.SendCommand("result=$(cat /var/persistent/software-index.dat); echo result=$result");

            Assert.Equal("25", telnet.TelnetGetAnyResponse(5).Trim());
            telnet.Close();
        }

        [Fact]
        public void B1_Connect_GivesAddressAndSoftwareVersion_WithoutDiscovery()
        {
            StandInDevice.Start("--secure-boot");
            var tool = Tool();

            Assert.True(tool.IsConnected());
            Assert.Null(PrirerenConstants.PrirerenAutoIp);
            Assert.Equal("127.0.0.2", tool.GetIPAddress());
            // 35 is the version the device reports when started with --secure-boot, unlike the 25
            // passed explicitly in A3 and A4.
            Assert.Equal(35, tool.GetSoftwareVersion());

            // After Stop, IsConnected must turn false, so the connection state is queried live,
            // not cached.
            StandInDevice.Stop();
            Assert.False(tool.IsConnected());
        }

        [Fact]
        public void B2_OptionsReportAndLists_OverSsh()
        {
            StandInDevice.Start("--secure-boot");
            var tool = Tool();

            string report = tool.GetPrirerenOptionsReport();
            Assert.True(report.Contains("Software version: 35"), report);
            Assert.DoesNotContain("####", report);
            // '@' joins the option names, as in
            // "prireren-options-set-opmode@prireren-options-set-ophours".
            Assert.Contains("prireren-options-set-opmode@prireren-options-set-ophours", tool.GetAvailableOptions2());
            // Here '€' separates name, description and value, and '@' ends each entry, as in
            // "prireren-options-set-ophours€Set operating hours€1234@".
            Assert.Contains("prireren-options-set-ophours€Set operating hours€1234@", tool.GetAvailableOptionsAndDesc3());
            Assert.False(tool.AvailableOptionsExecuting());
        }

        [Fact]
        public void B3_ExecuteCommand_WaitsForItsSuccessText()
        {
            StandInDevice.Start("--secure-boot");
            var tool = Tool();

            // "set to" is the text the command output has to contain for the call to report
            // success.
            Assert.True(tool.ExecuteCmdOnPrireRen("prireren-options-set-fuellevel 55", "set to"));
            Assert.Contains("fuel level set to 55", tool.GetCmdOutput());
            Assert.False(tool.OptionCmdExecuting());
        }

        [Fact]
        public void B4_Snapshot_IsDownloaded()
        {
            StandInDevice.Start("--secure-boot");
            var tool = Tool();

            string archive = tool.CreateSnapshot();

            // ErrorMessage is the assertion's message, so a missing archive shows the tool's own
            // error.
            Assert.True(File.Exists(archive), tool.ErrorMessage());
            Assert.StartsWith("PrireRen_Snapshot_SN4711_", Path.GetFileName(archive));
        }

        [RebootFact]
        public void B5_Reboot_WaitsForTheDeviceToGoDownAndComeBack()
        {
            StandInDevice.Start("--secure-boot");
            var tool = Tool();
            Assert.True(tool.IsConnected());

            tool.PrirerenReboot();

            Assert.False(tool.RebootExecuting());
            Assert.True(StandInDevice.Logged("up again"));
            // A device time below 100 shows that the device came back with a freshly reset clock.
            Assert.True(tool.GetPrirerenTime() < 100);
        }

        [Fact]
        public void B6_UpdateSoftware_RefusesAnOldPackageOnASecureBootDevice()
        {
            StandInDevice.Start("--secure-boot");
            var tool = Tool();
            Assert.True(tool.IsConnected());

            var error = Assert.Throws<Exception>(() => tool.UpdateSoftware(Packages.Old));

            Assert.Contains("not valid for this secure-boot", error.Message);
            // The absence of "scp -t" in the log shows that the package was rejected before any
            // upload began.
            Assert.False(StandInDevice.Logged("scp -t"));
        }

        [RebootFact]
        public void B7_StartUpdate_UploadsThePackageAndBootsIntoRecovery()
        {
            StandInDevice.Start("--secure-boot");
            var tool = Tool();
            Directory.CreateDirectory(tool.GetTobyFirmwareLocation());
            Directory.CreateDirectory(tool.GetUpdateLocationL3());
            // Old files are removed so that system_update.deb is the only file in the update
            // folder.
            foreach (string old in Directory.GetFiles(tool.GetUpdateLocationL3()))
                File.Delete(old);
            File.Copy(Packages.Valid, Path.Combine(tool.GetUpdateLocationL3(), "system_update.deb"));
            Assert.True(tool.IsConnected());

            // StartUpdate returns 35, the version of the connected device, and ErrorMessage stays
            // empty.
            Assert.Equal(35, tool.StartUpdate());
            Assert.Equal(string.Empty, tool.ErrorMessage());
            Assert.True(StandInDevice.Logged("scp: received"));
            Assert.True(StandInDevice.Logged("fw_setenv bootmode recovery"));
        }

        [RebootFact]
        public void B8_UpdateFirmware_UploadsTheFileAndReadsTheUpdateLog()
        {
            StandInDevice.Start("--secure-boot");
            var tool = Tool();
            Directory.CreateDirectory(tool.GetFirmwareLocation());
            foreach (string old in Directory.GetFiles(tool.GetFirmwareLocation()))
                File.Delete(old);
            File.Copy(Packages.Firmware, Path.Combine(tool.GetFirmwareLocation(), "gsm_firmware.bin"));
            Assert.True(tool.IsConnected());

            tool.UpdateFirmware();

            // The uploaded file must match the local firmware byte for byte at
            // var/persistent/media under Root.
            Assert.Equal(File.ReadAllBytes(Packages.Firmware), File.ReadAllBytes(Path.Combine(StandInDevice.Root, "var/persistent/media/gsm_firmware.bin")));
            Assert.Contains("Firmware update successful.", tool.GetUpdateStatus());
        }
    }
}
