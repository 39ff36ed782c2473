// Does the Sculi host's part for the PLC communication COM class MComSculi (014) and for
// McomSecurity (015): creates them as the host would and calls one job group, chosen on the
// command line, on the controller given there.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Welvalia.MCom.MComSculi.CommunicationSession;
using Welvalia.MCom.MComSculi.Communication;
using Welvalia.MCom.MComSculi.Connection;
using Welvalia.MCom.MComSculi.Impl.CommunicationSession;
using Welvalia.MCom.MComSculi.Impl.Connection;
using Welvalia.MCom.MComSculi.Impl.Utility;
using Welvalia.MCom.MComSculi.Variable;
using Welvalia.MCom.Security.NETFramework;
using Welvalia.Sculi;

namespace MComSculiExample
{
    public static class Program
    {
        /// <summary>
        /// Printed for no arguments, for too few arguments and for a job name that Main does not
        /// know; job names must match exactly.
        /// </summary>
        private const string Usage =
            "usage: MComSculi.exe session  <host> <port> <accessCode> [variable=value ...]\n" +
            "       MComSculi.exe files    <host> <port> <accessCode> <localFile> <controllerDirectory> <volumeToFormat>\n" +
            "       MComSculi.exe messages <host> <port> <accessCode>\n" +
            "       MComSculi.exe monitor  <host> <port> <accessCode> <terminalLine>\n" +
            "       MComSculi.exe lidat    <machineFilter>   (Lidat service: MCOM_LIDAT_BRIDGE=host:port)\n" +
            "       MComSculi.exe scan | discover\n" +
            "       MComSculi.exe security <certificateFile> <password> [certificateSerialNumber]";

        /// <summary>
        /// The shared wake-up for every listener: each callback sets it, and WaitUntil waits on it
        /// in 100 ms slices, so a missed signal only delays the next check.
        /// </summary>
        private static readonly AutoResetEvent Signal = new AutoResetEvent(false);
        /// <summary>
        /// The last state passed to OnStateChanged; ConnectAndLogin and Lidat poll it.
        /// </summary>
        private static MComSculiConnectionState _state = MComSculiConnectionState.None;
        /// <summary>
        /// Null until the access-code listener runs, then "accepted" or the error message.
        /// </summary>
        private static string _accessCodeResult;

        /// <summary>
        /// Exit codes: 0 when a job ran, 1 when connecting, logging in or a job failed, 2 for
        /// usage. The security job runs without a session; every other path creates one, and the
        /// finally closes it even on an early return.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine(Usage);
                return 2;
            }
            // With fewer than three arguments, "security" goes on to the session path and ends at
            // the usage check.
            if (args[0] == "security" && args.Length >= 3)
                return Security(args[1], args[2], args.Length > 3 ? args[3] : null);

            var sculi = new MComSculi();
            IMComSculiCommunicationSession session = sculi.CreateCommunicationSession();
            IMComSculiMonitoringEmulationSession monitor = null;
            try
            {
                // Scan, discover and lidat need no login, so they are dispatched before the
                // argument count check.
                if (args[0] == "scan")
                    return Scan(session);
                if (args[0] == "discover")
                    return Discover(sculi);
                if (args[0] == "lidat" && args.Length > 1)
                    return Lidat(session, args[1]);
                // The remaining jobs all need host, port and access code in args[1] to args[3].
                if (args.Length < 4)
                {
                    Console.WriteLine(Usage);
                    return 2;
                }
                // Connecting and logging in must both succeed before any job runs; the jobs take
                // their own arguments from args[4] on.
                if (!ConnectAndLogin(session, args[1], int.Parse(args[2]), args[3]))
                    return 1;
                switch (args[0])
                {
                    case "session":
                        return Variables(session, args.Skip(4).ToArray());
                    case "files":
                        return Files(session, args[4], args[5], args[6]);
                    case "messages":
                        return Messages(session);
                    case "monitor":
                        // monitor is passed by ref so the finally can close the channel that
                        // Monitor opened.
                        return Monitor(sculi, session, args[4], ref monitor);
                }
                Console.WriteLine(Usage);
                return 2;
            }
            finally
            {
                // monitor is still null here for every job except monitor.
                sculi.Close(ref session, ref monitor);
                Console.WriteLine("logged out, session closed");
            }
        }

        /// <summary>
        /// Records the state, prints the attached error text when there is one, and wakes any
        /// WaitUntil.
        /// </summary>
        private static void OnStateChanged(MComSculiConnectionState state, IMComSculiRunTimeError error)
        {
            Console.WriteLine("connection state: " + state + (error != null ? " (" + error.Message() + ")" : ""));
            _state = state;
            Signal.Set();
        }

        /// <summary>
        /// Rechecks the condition whenever Signal fires or 100 ms pass, until it holds or the time
        /// is up; the final call means a condition that turned true at the deadline still counts.
        /// </summary>
        private static bool WaitUntil(Func<bool> condition, int seconds = 15)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!condition() && DateTime.Now < end)
                Signal.WaitOne(100);
            return condition();
        }

        /// <summary>
        /// Both listeners are set before connecting, so the first state change and the access-code
        /// answer each find a handler.
        /// </summary>
        private static bool ConnectAndLogin(IMComSculiCommunicationSession session, string host, int port, string accessCode)
        {
            var connection = session.GetConnectionProvider();
            connection.SetConnectionStateChangedEventListener(OnStateChanged);
            connection.SetAccessCodeEventListener(error =>
            {
                // A null error means the access code was accepted.
                _accessCodeResult = error == null ? "accepted" : error.Message();
                Signal.Set();
            });

            // The outcome is not read from this call but from _state, which OnStateChanged sets.
            connection.ConnectEthernetAsync(SculiControllerType.CtMaster4MCC, host, port, 0, null, null, "en");
            // Both the reported state and the provider's own Connected flag must say connected.
            if (!WaitUntil(() => _state == MComSculiConnectionState.Connected) || !connection.Connected)
            {
                Console.WriteLine("not connected");
                return false;
            }
            Console.WriteLine("controller: " + connection.ControllerType + ", LIUID " + connection.Liuid + ", system code " + connection.SystemCode);

            connection.SetAccessLevel(accessCode);
            // Ends on either an answer from the listener or a SetAccessCodeError state; only the
            // exact text "accepted" passes, so a time-out that leaves the result null is a refusal
            // too.
            WaitUntil(() => _accessCodeResult != null || _state == MComSculiConnectionState.SetAccessCodeError, 10);
            if (_accessCodeResult != "accepted")
            {
                Console.WriteLine("login refused");
                return false;
            }
            Console.WriteLine("login: " + _accessCodeResult);
            return true;
        }

        /// <summary>
        /// Each argument is name=value, and a bare name writes an empty string. All names are
        /// registered for the update cycle first; then each is looked up, shown, written and waited
        /// for, and after a pause all are read back.
        /// </summary>
        private static int Variables(IMComSculiCommunicationSession session, string[] assignments)
        {
            var connection = session.GetConnectionProvider();
            var variables = session.GetVariableProvider();
            Console.WriteLine("baud rate: " + connection.Baudrate);
            // The baud rate is shown before and after a fixed change to 38400.
            connection.SetBaudrate(38400);
            Console.WriteLine("baud rate after SetBaudrate(38400): " + connection.Baudrate);

            // Only the text before the first '=' is used as the name.
            var names = assignments.Select(a => a.Split('=')[0]).ToArray();
            variables.RegisterVariablesForUpdate(names);
            Console.WriteLine("registered: " + string.Join(", ", names));
            foreach (var assignment in assignments)
            {
                // A limit of 2 keeps '=' inside the value: "a=b=c" gives name "a" and value "b=c".
                var parts = assignment.Split(new[] { '=' }, 2);
                // The result is used at once; null means the controller does not know the name,
                // and that variable is skipped.
                var variable = variables.RetrieveVariableInformationAsync(parts[0]);
                if (variable == null)
                {
                    Console.WriteLine(parts[0] + ": unknown on the controller");
                    continue;
                }
                Console.WriteLine(parts[0] + " = " + ((ISculiVariableSingle)variable).Value + " (writeable " + variable.Writeable + ")");
                ((ISculiMComVariable)variable).WriteValue(parts.Length > 1 ? parts[1] : "");
                // Polls WritePending at most 50 times with 100 ms between checks, about 5 seconds,
                // then prints whatever WriteSuccess says.
                for (int i = 0; i < 50 && variable.WritePending; i++)
                    Thread.Sleep(100);
                Console.WriteLine(parts[0] + " <- " + (parts.Length > 1 ? parts[1] : "") + ": " + (variable.WriteSuccess ? "written" : "refused"));
            }
            // The registered variables are read again from the controller by the update cycle.
            Thread.Sleep(1500);
            // After the pause each registered name is fetched from the provider; a name it does
            // not return prints nothing.
            Console.WriteLine("PLC state: " + variables.PlcState);
            foreach (var name in names)
            {
                var variable = variables.VariableByIdentifierSync(name);
                if (variable != null)
                    Console.WriteLine(name + " read back: " + ((ISculiVariableSingle)variable).Value + " (" + variable.State + ")");
            }
            return 0;
        }

        /// <summary>
        /// Waits up to 100 × 100 ms = 10 s while the operation is running; a null operation returns
        /// at once.
        /// </summary>
        private static void WaitFor(ISculiAsyncFileOperation operation)
        {
            for (int i = 0; i < 100 && operation != null && operation.Status == TSculiAsyncFileOperationStatus.efoRunning; i++)
                Thread.Sleep(100);
        }

        /// <summary>
        /// Prints FullPath followed directly by Name; only file items show a size, everything else
        /// is shown as &lt;dir&gt;.
        /// </summary>
        private static void List(ISculiFileProviderDirectory directory, string name)
        {
            Console.WriteLine("directory " + name + ": " + directory.ItemsCount + " item(s)");
            for (int i = 0; i < directory.ItemsCount; i++)
            {
                var item = directory.Item(i);
                var file = item as ISculiFileProviderFile;
                Console.WriteLine("  " + item.FullPath + item.Name + (file != null ? "  " + file.Size + " bytes" : "  <dir>"));
            }
        }

        private static void ListVolumes(Welvalia.MCom.MComSculi.Files.ISculiFileProviderWrapper files)
        {
            foreach (var volume in files.RetrieveVolumesSync())
                Console.WriteLine("volume " + volume.Name + "  " + volume.FileSystemType + "  size " + volume.Size + "  used " + volume.UsedSpace);
        }

        /// <summary>
        /// A fixed sequence on the controller: list every volume and its root, upload the local
        /// file into controllerDirectory, download it again to localFile + ".back" and compare the
        /// bytes, delete it, then format volumeToFormat as FAT32, unmount and mount it, listing
        /// after each step. Formatting erases that volume.
        /// </summary>
        private static int Files(IMComSculiCommunicationSession session, string localFile, string controllerDirectory, string volumeToFormat)
        {
            var files = session.GetFileProvider();
            ListVolumes(files);
            foreach (var volume in files.RetrieveVolumesSync())
                List(volume.Root, volume.Name);

            // A null result means the directory was not found and ends the job with 1 before
            // anything is copied.
            var directory = (ISculiFileProviderDirectory)files.FindFileItemSync(controllerDirectory, true);
            if (directory == null)
            {
                Console.WriteLine("directory " + controllerDirectory + ": not found");
                return 1;
            }
            List(directory, controllerDirectory);

            var upload = files.CopyFileToControllerAsync(localFile, (ISculiFileProviderItem)directory);
            WaitFor(upload);
            Console.WriteLine("copy " + localFile + " to the controller: " + upload.Status);
            // Only efoTerminated counts as a finished upload; any other status, including one
            // still running after the wait, ends the job with 1.
            if (upload.Status != TSculiAsyncFileOperationStatus.efoTerminated)
                return 1;
            List(directory, controllerDirectory);

            // Controller paths use '\': directory "C:\data\" with local file "D:\tmp\a.bin" gives
            // "C:\data\a.bin".
            string remoteFile = controllerDirectory.TrimEnd('\\') + "\\" + localFile.Split('\\').Last();
            string copyBack = localFile + ".back";
            var download = files.RetrieveFileFromControllerAsync(remoteFile, copyBack);
            WaitFor(download);
            Console.WriteLine("copy " + remoteFile + " back to " + copyBack + ": " + download.Status);
            // True only when both files hold the same bytes in the same order.
            Console.WriteLine("copied back byte for byte: " + File.ReadAllBytes(localFile).SequenceEqual(File.ReadAllBytes(copyBack)));

            // The uploaded file is looked up again and deleted through the item that the lookup
            // returns.
            var delete = files.FindFileItemSync(remoteFile, false).Delete();
            WaitFor(delete);
            Console.WriteLine("delete " + remoteFile + ": " + delete.Status);
            List(directory, controllerDirectory);

            // First throws when no volume has that name (compared case-insensitively); by then the
            // upload and delete have already run.
            var formatVolume = files.RetrieveVolumesSync().First(v => v.Name.Equals(volumeToFormat, StringComparison.OrdinalIgnoreCase));
            formatVolume.FormatVolume(TSculiFileSystemType.efsFAT32);
            Console.WriteLine("format " + volumeToFormat + " (FAT32)");
            ListVolumes(files);
            formatVolume.UnmountVolume();
            Console.WriteLine("unmount " + volumeToFormat);
            ListVolumes(files);
            formatVolume.MountVolume();
            Console.WriteLine("mount " + volumeToFormat);
            // Volumes are listed after the format, the unmount and the mount, so each change can
            // be seen.
            ListVolumes(files);
            return 0;
        }

        /// <summary>
        /// Shows the message count and current messages, waits up to 10 s for the history read,
        /// acknowledges stack entry 1 and shows the count again, then fetches the UEC3 messages
        /// through a listener.
        /// </summary>
        private static int Messages(IMComSculiCommunicationSession session)
        {
            var messages = session.GetMessageProvider();
            Console.WriteLine("messages on the stack: " + messages.GetTotalMessageCount());
            Console.WriteLine("current messages: " + messages.ReadCurrentMessages());

            var history = messages.AsyncReadHistoryMessages();
            // No listener signals the history read, so this wait wakes only at its 100 ms slices.
            WaitUntil(() => history.State != TSculiAsyncOperationState.earRunning, 10);
            Console.WriteLine("history packet (" + history.State + "): " + history.XmlNewEvents);

            messages.AcknowledgeMessages(1, 1);
            Console.WriteLine("acknowledged stack entry 1; messages on the stack: " + messages.GetTotalMessageCount());

            string uec3 = null;
            // Set before the request so the answer has a handler; an error also sets the text, so
            // the wait ends either way.
            messages.SetRetrieveMessagesUec3Event((xml, error) =>
            {
                uec3 = error != null ? "error " + error.Message() : xml;
                Signal.Set();
            });
            messages.RetrieveMessagesUec3("english", "en");
            WaitUntil(() => uec3 != null, 10);
            Console.WriteLine("UEC3 message download: " + uec3);
            return 0;
        }

        /// <summary>
        /// Opens a transparent Ethernet channel on the logged-in session, sends one line ended by a
        /// carriage return and prints what has arrived after the first data or 10 s.
        /// </summary>
        private static int Monitor(MComSculi sculi, IMComSculiCommunicationSession session, string line, ref IMComSculiMonitoringEmulationSession monitor)
        {
            monitor = sculi.TransparentChannel(session, null, MComConnectionType.CnfEthernet);
            if (monitor == null)
            {
                Console.WriteLine("no terminal channel");
                return 1;
            }
            var terminal = monitor.GetConnectionProvider();
            var answer = new StringBuilder();
            // The listener runs on another thread, so the builder is locked both here and when
            // printing.
            terminal.SetDataReceivedEventListener(bytes =>
            {
                lock (answer)
                    answer.Append(Encoding.ASCII.GetString(bytes));
                Signal.Set();
            });
            Console.WriteLine("terminal> " + line);
            terminal.Send(Encoding.ASCII.GetBytes(line + "\r"));
            // Stops waiting at the first chunk of data, not at the end of the reply.
            WaitUntil(() => answer.Length > 0, 10);
            // CRLF pairs become " | " so the reply prints on one line.
            lock (answer)
                Console.WriteLine("terminal answer: " + answer.ToString().Replace("\r\n", " | "));
            // The same channel also reaches Main's finally through the ref.
            monitor.Close();
            return 0;
        }

        /// <summary>
        /// Needs no login: lists the machines matching the filter and the modems, shows whether a
        /// VPN tunnel is needed and a VPN configuration built from the utility's token paths, then
        /// connects to the first machine found, or to the filter text when none was, and waits for
        /// a connected or error state.
        /// </summary>
        private static int Lidat(IMComSculiCommunicationSession session, string machineFilter)
        {
            var connection = session.GetConnectionProvider();
            connection.SetConnectionStateChangedEventListener(OnStateChanged);
            var lidat = connection.GetLidatConnection();
            ISculiLidatDevice[] machines = null, modems = null;
            // An empty array stands in for a null result, so the wait ends on an error as well.
            lidat.SetGetMachinesListener((devices, error) => { machines = devices ?? new ISculiLidatDevice[0]; Signal.Set(); });
            lidat.SetGetModemsListener((devices, error) => { modems = devices ?? new ISculiLidatDevice[0]; Signal.Set(); });
            lidat.RetrieveLidatMachines(machineFilter, "");
            WaitUntil(() => machines != null, 10);
            // A time-out leaves machines null, so the loop falls back to an empty array.
            foreach (var machine in machines ?? new ISculiLidatDevice[0])
                Console.WriteLine("Lidat machine " + machine.Identifier + ": " + machine.MachineType + ", " + machine.Manufactorer + ", serial " + machine.Serial + ", LIUID " + machine.LiuidV2);
            lidat.RetrieveLidatModemsAsync("");
            WaitUntil(() => modems != null, 10);
            foreach (var modem in modems ?? new ISculiLidatDevice[0])
                Console.WriteLine("Lidat modem " + modem.Identifier + ": " + modem.MachineType + ", LIUID " + modem.LiuidV2);
            Console.WriteLine("VPN tunnel needed: " + lidat.MustUseVpnTunnel());

            // This configuration is only printed; the connect call below is not given it.
            var vpn = new SculiVpnConfiguration { UseProxy = false, TokenType = "Gemalto", Provider = LidatUtility.GetPathToGemaltoDll() };
            Console.WriteLine("VPN configuration: proxy " + vpn.UseProxy + ", token " + vpn.TokenType + ", provider '" + vpn.Provider + "', token command '" + LidatUtility.GetCommandForGemaltoToken() + "'");

            connection.ConnectToLidatMachineEthernetAsync(machines != null && machines.Length > 0 ? machines[0].Identifier : machineFilter, "", null, null, "en");
            // Waits up to 15 s for either end state; after a time-out the state printed is
            // whatever was last reported.
            WaitUntil(() => _state == MComSculiConnectionState.LidatConnectionConnected || _state == MComSculiConnectionState.LidatConnectionError, 15);
            Console.WriteLine("remote connection: " + _state + ", active ticket '" + connection.ActiveTicketId + "'");
            return 0;
        }

        /// <summary>
        /// Scans Ethernet, then serial, each with a fresh scanner, its own found count and up to 60
        /// s for the finish event; only devices in ScanSucceeded are counted.
        /// </summary>
        private static int Scan(IMComSculiCommunicationSession session)
        {
            foreach (var kind in new[] { "Ethernet", "serial" })
            {
                var scanner = session.GetConnectionScanner();
                bool finished = false;
                int found = 0;
                scanner.SetPortConnectionScannerEventListener(devices =>
                {
                    foreach (var device in devices)
                    {
                        bool succeeded = device.State == ScanDeviceState.ScanSucceeded;
                        if (succeeded)
                            found++;
                        // The baud rate is printed only when it is above zero.
                        Console.WriteLine("scan " + device.ConnectionType + " " + device.IpAddress + " port " + device.Port + (device.Baudrate > 0 ? " " + device.Baudrate + " baud" : "")
                                          + ": " + (succeeded ? "controller " + device.MachineClass + " " + device.MachineType + ", serial " + device.MachineSerialNumber + ", LIUID " + device.Liuid : "probing"));
                    }
                });
                scanner.SetPortConnectionScannerFinishEventListener(() => { finished = true; Signal.Set(); });
                if (kind == "Ethernet")
                    scanner.ScanEthernetAsync();
                else
                    scanner.ScanSerialAsync();
                WaitUntil(() => finished, 60);
                Console.WriteLine(kind + " scan finished: " + found + " controller(s) found");
            }
            return 0;
        }

        /// <summary>
        /// Triggers the controller agent, waits up to 10 s for a device list, stops the agent and
        /// prints the last list the listener stored, or none.
        /// </summary>
        private static int Discover(MComSculi sculi)
        {
            var agent = sculi.CreateControllerAgent();
            IControllerAgentDevice[] found = null;
            agent.SetControllerAgentEventListener((devices, error) =>
            {
                found = devices;
                Signal.Set();
            });
            agent.Trigger();
            WaitUntil(() => found != null, 10);
            agent.Stop();
            foreach (var device in found ?? new IControllerAgentDevice[0])
                Console.WriteLine("discovered controller " + device.ControllerClass() + " at " + device.Host() + " (" + device.Url() + "), LIUID " + device.Liuid()
                                  + ": machine " + device.MachineClass() + " " + device.MachineType() + ", serial " + device.MachineSerialNumber() + ", controller serial " + device.ControllerSerialNumber());
            Console.WriteLine("discovery stopped: " + (found != null ? found.Length : 0) + " controller(s)");
            return 0;
        }

        /// <summary>
        /// Loading the certificate from the file must work, or the job ends with 1; the
        /// licence-file and store-password steps print their errors and go on, and the store lookup
        /// runs only when a serial number was given.
        /// </summary>
        private static int Security(string certificateFile, string password, string serialNumber)
        {
            var security = new McomSecurity();
            try
            {
                var fromFile = security.GetUserCertificateFromFilePath(certificateFile, password);
                Console.WriteLine("user certificate from file: " + fromFile.GetX509Certificate().Subject + ", serial " + fromFile.GetX509Certificate().SerialNumber);
            }
            catch (Exception e)
            {
                Console.WriteLine("user certificate from file: " + e.Message);
                return 1;
            }
            try
            {
                Console.WriteLine("licence file: " + security.GetLicenseFilePath());
            }
            catch (Exception e)
            {
                Console.WriteLine("licence file: " + e.Message);
            }
            if (serialNumber != null)
            {
                var fromStore = security.GetUserCertificateFromSerialNumber(serialNumber);
                var certificate = fromStore.GetX509Certificate();
                // A null certificate from the store lookup is shown as "not in the store".
                Console.WriteLine("user certificate from store: " + (certificate != null ? certificate.Subject : "not in the store"));
            }
            try
            {
                // The same password is stored and then checked; on failure GetBaseException gives
                // the innermost error's message.
                Console.WriteLine("store password: " + security.StorePassword(password));
                Console.WriteLine("stored password valid: " + security.HasValidCertificatePassword());
            }
            catch (Exception e)
            {
                Console.WriteLine("store password: " + e.GetBaseException().Message);
            }
            return 0;
        }
    }
}
