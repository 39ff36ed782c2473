/*
 * Integration tests of the client library against simulated controllers, covering file transfer
 * and volume handling, the message stack, a terminal channel, Ethernet scanning, controller-agent
 * discovery, Lidat machine connection and user certificates. Most tests open a Host, which starts
 * its own simulated controller, then connect and log in before polling for asynchronous results
 * with Host.WaitUntil. Tests that set process-wide environment variables or use the message
 * provider join the sequential collection, so they are not run in parallel. Each test restores the
 * variables it sets in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using Welvalia.MCom.MComSculi.CommunicationSession;
using Welvalia.MCom.MComSculi.Connection;
using Welvalia.MCom.MComSculi.Impl.Connection;
using Welvalia.MCom.MComSculi.Impl.Utility;
using Welvalia.MCom.Security.NETFramework;
using Welvalia.MCom.Simulation;
using Welvalia.Sculi;
using Xunit;

namespace MCom.Tests
{
    public class FileTests
    {
        /// <summary>
        /// Waits up to the default ten seconds for the operation to leave efoRunning and fails the
        /// test otherwise. It returns the operation so its final status can be asserted inline.
        /// </summary>
        private static ISculiAsyncFileOperation Finished(ISculiAsyncFileOperation operation)
        {
            Assert.True(Host.WaitUntil(() => operation.Status != TSculiAsyncFileOperationStatus.efoRunning));
            return operation;
        }

        [Fact]
        public void A_file_is_copied_to_the_controller_listed_copied_back_and_deleted()
        {
            using (var host = new Host())
            {
                host.ConnectAndLogin();
                var files = host.Session.GetFileProvider();
                // The simulated controller offers volume A: and then B:.
                Assert.Equal(new[] { "A:", "B:" }, files.RetrieveVolumesSync().Select(v => v.Name));
                // Backslashes throughout, because the file name is later cut off at the last
                // backslash and controller paths use backslashes.
                string local = Path.Combine(Path.GetTempPath(), "mcom-" + Guid.NewGuid().ToString("N") + ".bin").Replace('/', '\\');
                // 3000 bytes of i*7 truncated to a byte; for example, i = 37 gives 259, stored as
                // 3. The changing pattern lets the byte-for-byte comparison after the round trip
                // catch shifted or truncated data.
                var content = Enumerable.Range(0, 3000).Select(i => (byte)(i * 7)).ToArray();
                File.WriteAllBytes(local, content);
                try
                {
                    var directory = (ISculiFileProviderDirectory)files.FindFileItemSync("A:\\data", true);
                    // efoTerminated is the status of a completed copy; a refused copy ends in
                    // efoUnknownError instead.
                    Assert.Equal(TSculiAsyncFileOperationStatus.efoTerminated, Finished(files.CopyFileToControllerAsync(local, (ISculiFileProviderItem)directory)).Status);
                    string name = local.Split('\\').Last();
                    // The copied file is expected as the first item of A:\data, and the empty
                    // count after deletion shows it was the only one.
                    Assert.Equal(name, directory.Item(0).Name);
                    Assert.Equal((ulong)content.Length, ((ISculiFileProviderFile)directory.Item(0)).Size);

                    // Copies the controller's file back beside the original with a .back suffix so
                    // the two can be compared.
                    Finished(files.RetrieveFileFromControllerAsync("A:\\data\\" + name, local + ".back"));
                    Assert.Equal(content, File.ReadAllBytes(local + ".back"));

                    // Delete also returns an asynchronous operation, so the item count is checked
                    // only after it finishes.
                    Finished(files.FindFileItemSync("A:\\data\\" + name, false).Delete());
                    Assert.Equal(0, directory.ItemsCount);
                }
                finally
                {
                    // Removes both local files even when an assertion fails; File.Delete does
                    // nothing for a file that was never written.
                    File.Delete(local);
                    File.Delete(local + ".back");
                }
            }
        }

        [Fact]
        public void A_copy_to_a_missing_directory_is_refused()
        {
            using (var host = new Host())
            {
                host.ConnectAndLogin();
                var files = host.Session.GetFileProvider();
                var data = (ISculiFileProviderDirectory)files.FindFileItemSync("A:\\data", true);
                // The provider creates the directory and keeps an item for it.
                var gone = (ISculiFileProviderItem)data.CreateDirectory("gone");
                Assert.Equal("gone", gone.Name);
                // A raw link to the simulated controller deletes the directory without the
                // provider's knowledge, so the item gone now points at a directory that no longer
                // exists.
                var link = new ControllerLink("127.0.0.1", host.Controller.Port, 1000);
                link.Request("DELETE", "A:\\data\\gone");
                link.Close();
                string local = Path.Combine(Path.GetTempPath(), "mcom-refused.txt").Replace('/', '\\');
                File.WriteAllText(local, "x");
                try
                {
                    // The copy into the stale item ends with efoUnknownError, and nothing is
                    // written under its path.
                    Assert.Equal(TSculiAsyncFileOperationStatus.efoUnknownError, Finished(files.CopyFileToControllerAsync(local, gone)).Status);
                    Assert.False(files.FileItemFound("A:\\data\\gone\\mcom-refused.txt"));
                }
                finally
                {
                    File.Delete(local);
                }
            }
        }

        [Fact]
        public void Volumes_are_unmounted_mounted_and_formatted()
        {
            using (var host = new Host())
            {
                host.ConnectAndLogin();
                var files = host.Session.GetFileProvider();
                var volume = files.RetrieveVolumesSync().Single(v => v.Name == "A:");
                // Formatting A: as FAT leaves its root empty.
                volume.FormatVolume(TSculiFileSystemType.efsFAT);
                Assert.Equal(TSculiFileSystemType.efsFAT, volume.FileSystemType);
                Assert.Equal(0, volume.Root.ItemsCount);
                // After unmounting, only B: is listed; mounting the same volume object brings the
                // count back to two.
                volume.UnmountVolume();
                Assert.Equal(new[] { "B:" }, files.RetrieveVolumesSync().Select(v => v.Name));
                volume.MountVolume();
                Assert.Equal(2, files.RetrieveVolumesCountSync());
            }
        }
    }

    /// <summary>The message provider keeps one session for the process: no other session meanwhile.</summary>
    [Collection("sequential")]
    public class MessageTests
    {
        [Fact]
        public void Messages_are_read_and_acknowledging_removes_them_from_the_stack()
        {
            // The simulated controller starts with three messages, among them Door open. The
            // history is read asynchronously and is done when its state reaches earTerminated.
            using (var host = new Host())
            {
                host.ConnectAndLogin();
                var messages = host.Session.GetMessageProvider();
                Assert.Equal(3, messages.GetTotalMessageCount());
                Assert.Contains("Door open", messages.ReadCurrentMessages());
                var history = messages.AsyncReadHistoryMessages();
                Assert.True(Host.WaitUntil(() => history.State == TSculiAsyncOperationState.earTerminated));
                Assert.Contains("<StackEntryIndex>1</StackEntryIndex>", history.XmlNewEvents);

                // Acknowledging with the arguments 1 and 2 leaves one of the three messages: Door
                // open disappears and Cycle finished stays.
                messages.AcknowledgeMessages(1, 2);
                Assert.Equal(1, messages.GetTotalMessageCount());
                string current = messages.ReadCurrentMessages();
                Assert.DoesNotContain("Door open", current);
                Assert.Contains("Cycle finished", current);

                // Stays null until the listener runs, so it serves as the completion signal. The
                // listener must be set before the request, and its error argument is ignored.
                string uec3 = null;
                messages.SetRetrieveMessagesUec3Event((xml, error) => uec3 = xml);
                messages.RetrieveMessagesUec3("english", "en");
                Assert.True(Host.WaitUntil(() => uec3 != null));
                Assert.Contains("Cycle finished", uec3);
            }
        }
    }

    public class MonitorEmulationTests
    {
        [Fact]
        public void The_terminal_channel_exchanges_a_line_with_the_controller()
        {
            using (var host = new Host())
            {
                host.ConnectAndLogin();
                // A transparent channel over the logged-in session forwards raw bytes both ways.
                var monitor = host.Sculi.TransparentChannel(host.Session, null, MComConnectionType.CnfEthernet);
                var terminal = monitor.GetConnectionProvider();
                var answer = new StringBuilder();
                // Received bytes may arrive on another thread, so the builder is locked both here
                // and in the polling condition.
                terminal.SetDataReceivedEventListener(bytes => { lock (answer) answer.Append(Encoding.ASCII.GetString(bytes)); });
                terminal.Send(Encoding.ASCII.GetBytes("echo hello\r"));
                // The reply counts as complete once the prompt appears: COM, then the controller's
                // port, then >. The echoed text comes before it.
                Assert.True(Host.WaitUntil(() => { lock (answer) return answer.ToString().Contains("COM" + host.Controller.Port + ">"); }));
                Assert.StartsWith("hello", answer.ToString());
                monitor.Close();
            }
        }
    }

    /// <summary>Jobs whose addresses come from environment settings, and the message provider: run alone.</summary>
    [CollectionDefinition("sequential", DisableParallelization = true)]
    public class SequentialCollection
    {
    }

    /// <summary>
    /// Scanning, the controller agent and the Lidat bridge read their target addresses from
    /// process-wide environment variables. That is why these tests run in the sequential collection
    /// and clear each variable in a finally block.
    /// </summary>
    [Collection("sequential")]
    public class ScannerDiscoveryLidatTests
    {
        /// <summary>
        /// Sets the addresses to scan before obtaining the scanner, then gathers every device
        /// reported with ScanSucceeded across all scanner callbacks, building a new array each
        /// time. It waits up to 30 seconds for the finish callback, longer than the usual ten,
        /// because an address without a controller ends the scan only by timing out.
        /// </summary>
        private static IMComSculiConnectionDevice[] ScanEthernet(IMComSculiCommunicationSession session, string addresses)
        {
            Environment.SetEnvironmentVariable("MCOM_SCAN_ADDRESSES", addresses);
            var scanner = session.GetConnectionScanner();
            var found = new IMComSculiConnectionDevice[0];
            bool finished = false;
            scanner.SetPortConnectionScannerEventListener(devices => found = found.Concat(devices.Where(d => d.State == ScanDeviceState.ScanSucceeded)).ToArray());
            scanner.SetPortConnectionScannerFinishEventListener(() => finished = true);
            scanner.ScanEthernetAsync();
            Assert.True(Host.WaitUntil(() => finished, 30000));
            return found;
        }

        [Fact]
        public void Scanning_finds_the_controller_and_an_address_without_one_times_out_empty()
        {
            // A second simulated controller on the fixed port 5012, separate from the Host's own
            // controller on its OS-assigned port.
            var controller = new SimulatedController();
            controller.Start(IPAddress.Loopback, 5012);
            using (var host = new Host())
            {
                try
                {
                    Assert.Equal(controller.Liuid, ScanEthernet(host.Session, "127.0.0.1").Single().Liuid);
                    Assert.Empty(ScanEthernet(host.Session, "127.0.0.3"));
                }
                finally
                {
                    Environment.SetEnvironmentVariable("MCOM_SCAN_ADDRESSES", null);
                    controller.Stop();
                }
            }
        }

        [Fact]
        public void The_controller_agent_discovers_the_controller_until_stopped()
        {
            using (var host = new Host())
            {
                // The agent is pointed at the Host's controller through an environment variable
                // holding host and port.
                Environment.SetEnvironmentVariable("MCOM_CONTROLLER_AGENT_HOSTS", "127.0.0.1:" + host.Controller.Port);
                try
                {
                    var agent = host.Sculi.CreateControllerAgent();
                    // Triggering before any listener is set throws an MComException; once the
                    // listener is set, the same call starts discovery.
                    Assert.Throws<Welvalia.MCom.MComException>(() => agent.Trigger());
                    IControllerAgentDevice[] found = null;
                    agent.SetControllerAgentEventListener((devices, error) => found = devices);
                    agent.Trigger();
                    Assert.True(Host.WaitUntil(() => found != null));
                    // The devices are already captured by the listener before the agent is
                    // stopped.
                    agent.Stop();
                    Assert.Equal(host.Controller.Liuid, found.Single().Liuid());
                    // Machine class, machine type, machine serial number and controller serial
                    // number, as reported by the simulated controller.
                    Assert.Equal(new[] { "SIM", "PRESS", "4711", "0815" }, new[] { found[0].MachineClass(), found[0].MachineType(), found[0].MachineSerialNumber(), found[0].ControllerSerialNumber() });
                }
                finally
                {
                    Environment.SetEnvironmentVariable("MCOM_CONTROLLER_AGENT_HOSTS", null);
                }
            }
        }

        [Fact]
        public void Lidat_machines_are_listed_and_a_machine_is_connected_through_the_bridge()
        {
            using (var host = new Host())
            {
                // The Lidat bridge is the Host's controller, and the LDAP path is set alongside
                // it.
                Environment.SetEnvironmentVariable("MCOM_LIDAT_BRIDGE", "127.0.0.1:" + host.Controller.Port);
                Environment.SetEnvironmentVariable("MCOM_LDAP_PATH", "LDAP://127.0.0.1:1");
                try
                {
                    var lidat = host.Connection.GetLidatConnection();
                    ISculiLidatDevice[] machines = null;
                    lidat.SetGetMachinesListener((devices, error) => machines = devices);
                    lidat.RetrieveLidatMachines("SIM", "");
                    Assert.True(Host.WaitUntil(() => machines != null));
                    Assert.Equal("SIM-1", machines.Single().Identifier);
                    Assert.True(lidat.MustUseVpnTunnel());
                    host.Connection.ConnectToLidatMachineEthernetAsync("XYZ", "", null, null, "en");
                    // An unknown machine identifier ends in LidatConnectionError without a
                    // connected state. HasState searches every state recorded so far, so the later
                    // wait for LidatConnectionConnected can only be met by the second attempt.
                    Assert.True(Host.WaitUntil(() => host.HasState(MComSculiConnectionState.LidatConnectionError)));
                    Assert.False(host.HasState(MComSculiConnectionState.LidatConnectionConnected));
                    host.Connection.ConnectToLidatMachineEthernetAsync("SIM-1", "", null, null, "en");
                    Assert.True(Host.WaitUntil(() => host.HasState(MComSculiConnectionState.LidatConnectionConnected)));
                    // After connecting through the bridge, the connection reports the Host
                    // controller's Liuid.
                    Assert.Equal(host.Controller.Liuid, host.Connection.Liuid);
                }
                finally
                {
                    Environment.SetEnvironmentVariable("MCOM_LIDAT_BRIDGE", null);
                    Environment.SetEnvironmentVariable("MCOM_LDAP_PATH", null);
                }
            }
        }
    }

    public class SecurityTests
    {
        [Fact]
        public void User_certificates_come_from_a_file_and_from_the_store()
        {
            var security = new McomSecurity();
            var fromFile = security.GetUserCertificateFromFilePath("user.pfx", "sample").GetX509Certificate();
            Assert.Contains("CN=Sample User", fromFile.Subject);
            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            bool imported = store.Certificates.Contains(fromFile); // e.g. by the README's certmgr step: left there
            // The certificate is added to the current user's personal store for the serial-number
            // lookup and is removed afterwards only if this test put it there.
            store.Add(fromFile);
            store.Close();
            try
            {
                // SerialNumber is an upper-case hex string, so passing it in lower case checks
                // that the lookup ignores case.
                Assert.Equal(fromFile.Thumbprint, security.GetUserCertificateFromSerialNumber(fromFile.SerialNumber.ToLower()).GetX509Certificate().Thumbprint);
            }
            finally
            {
                store.Open(OpenFlags.ReadWrite);
                if (!imported)
                    store.Remove(fromFile);
                store.Close();
            }

            // The licence file is looked for as the certificate's serial number with .xml, in a
            // PME1 folder under the roaming application data.
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PME1");
            string licence = Path.Combine(folder, fromFile.SerialNumber + ".xml");
            bool existed = File.Exists(licence);
            // Without that file, the lookup throws an MComException with this code. A minimal file
            // is then written so the lookup succeeds, and it is deleted afterwards only if the
            // test wrote it.
            if (!existed)
            {
                Assert.Equal(553648424u, Assert.Throws<Welvalia.MCom.MComException>(() => security.GetLicenseFilePath()).Code);
                Directory.CreateDirectory(folder);
                File.WriteAllText(licence, "<License />");
            }
            try
            {
                Assert.Equal(licence, security.GetLicenseFilePath());
            }
            finally
            {
                if (!existed)
                    File.Delete(licence);
            }
        }

        [Fact]
        public void A_certificate_without_a_private_key_is_refused()
        {
            var security = new McomSecurity();
            // A .cer file holds only the public certificate, so creating a user certificate from
            // it throws. The .pfx with its password carries the private key and is accepted.
            Assert.Throws<CryptographicException>(() => security.CreateUserCertificate(new X509Certificate2("user.cer"), "sample"));
            Assert.NotNull(security.CreateUserCertificate(new X509Certificate2("user.pfx", "sample"), "sample"));
        }
    }
}
