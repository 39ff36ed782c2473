using System;
using System.Collections.Generic;
using UpdateOptionPrireren;
using UpdateOptionPrireren.BusinessLayer;
using UpdateOptionPrireren.CommonTools;
using UpdateOptionPrireren.CommonTools.UpdateVersionCheck;
using Xunit;

namespace UpdateOption.Tests
{
    [Collection("UpdatePrireren")]
    public class UpdateToolTests
    {
        [Fact]
        public void SecureBootCheck_AcceptsVersion3_RefusesVersion2_AndRejectsAZip()
        {
            Assert.True(UpdateVersionChecker.IsUpdateForSecureBootValid(Packages.Valid, false));
            Assert.False(UpdateVersionChecker.IsUpdateForSecureBootValid(Packages.Old, false));
            // A zip package is not answered with false; it throws an exception with that message.
            var error = Assert.Throws<Exception>(() => UpdateVersionChecker.IsUpdateForSecureBootValid(Packages.Release, false));
            Assert.Contains("not an appropriate update package", error.Message);
        }

        [Fact]
        public void HexToBits_GivesTheSecureBootFuseAsSecondToLastBit()
        {
            // Eight hex digits give 32 bits with the lowest-value bit last, so "2" sets the
            // second-to-last bit and "1" leaves it clear.
            var set = PrirerenUpdateSsh.ConvertHexToBitArray("00000002");
            var clear = PrirerenUpdateSsh.ConvertHexToBitArray("00000001");

            Assert.Equal(32, set.Length);
            Assert.True(set[set.Length - 2]);
            Assert.False(clear[clear.Length - 2]);
            Assert.Null(PrirerenUpdateSsh.ConvertHexToBitArray(null));
        }

        [Fact]
        public void OptionMenu_GivesOptionsAndDescriptions_AndReportLosesPromptAndEndLine()
        {
            const string menu = "root@prireren:/root # PrireRen options\r\n  prireren-options-set-opmode  Set operation mode\r\n"
                                + "  prireren-options-set-eth-parameters  Set Ethernet ping time-out\r\nExit to main menu.\r\n";
            var options = new List<string>();

            // Only the indented prireren-options lines become options, and the prompt and exit
            // lines are dropped. The description is the text after the option name.
            menu.ConvertToOptionsList(options);
            var withDesc = menu.ConvertToOptionsWithDescList();
            // The report conversion removes the prompt, the bold escape codes and the closing line
            // of 74 hash marks.
            string report = "\nroot@prireren:/root # \u001b[1mSerial number: 4711\u001b[0m\r\n" + new string('#', 74) + "\r\n";

            Assert.Equal(new[] { "prireren-options-set-opmode", "prireren-options-set-eth-parameters" }, options);
            Assert.Equal(new KeyValuePair<string, string>("prireren-options-set-opmode", "Set operation mode"), withDesc[0]);
            Assert.Equal("Serial number: 4711", report.ConvertPrirerenReportUserFriendly());
        }

        [Fact]
        public void Configuration_GivesAddressesFoldersAndSeparators()
        {
            bool cmdMode = false;
            // The -u argument switches the tool to command mode through the ref flag.
            // StopDeviceFinder is called so the finder does not keep running after the test.
            var tool = new UpdatePrireren(new[] { "-u" }, ref cmdMode);
            tool.StopDeviceFinder();

            Assert.True(cmdMode);
            Assert.Equal("127.0.0.2", PrirerenConstants.PrirerenIpNormal);
            Assert.Equal("127.0.0.2", PrirerenConstants.PrirerenIpRecovery);
            Assert.False(string.IsNullOrEmpty(PrirerenConstants.RootPasswordCipher));
            Assert.EndsWith("/snp", tool.GetSnapshotLocation());
            Assert.EndsWith("/updateL3", tool.GetUpdateLocationL3());
            Assert.Equal("@", tool.GetSeparatorForOption());
            Assert.Equal("€", tool.GetSeparatorForOptionDesc());
        }
    }
}
