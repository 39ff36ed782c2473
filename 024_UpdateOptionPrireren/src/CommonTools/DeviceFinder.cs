/*
 * Listens for UDP datagrams sent to port 1900 on each Ethernet adapter that holds an IPv4
 * link-local address. When a datagram points to a device at a ":9000/prireren/" location, it
 * passes that device's host address to the updater through IUpdatePrireren. Start runs a loop that
 * calls RestartReceive and then waits ten seconds, repeating until Stop sets StopFinder. Each
 * restart breaks the open capture sessions and runs Receive again, which starts one capture task
 * per matching adapter and feeds every packet to PacketHandler. The lists, flag and token sources
 * are static, so all DeviceFinder instances share them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using log4net;
using PcapDotNet.Core;
using PcapDotNet.Packets;
using PcapDotNet.Packets.Ethernet;
using PcapDotNet.Packets.IpV4;
using PcapDotNet.Packets.Transport;
using UpdateOptionPrireren.Interfaces;

namespace UpdateOptionPrireren.CommonTools
{
    public class DeviceFinder

    {
        /// <summary>
        /// Reads the log4net settings from the application's XML configuration before any logging
        /// happens. The updater passed in is the only place where addresses are read and written.
        /// </summary>
        internal DeviceFinder(IUpdatePrireren updatePrireren)
        {
            log4net.Config.XmlConfigurator.Configure();
            this.updatePrireren = updatePrireren;
        }

        public void Start()
        {
            mainCTS = new CancellationTokenSource();

            // The loop ends only through StopFinder, which is checked before each restart. The
            // token given to StartNew only stops the task from starting if it is already
            // cancelled.
            Task.Factory.StartNew(async () =>
           {
               while (!StopFinder)
               {
                   Logger.Info("(Re)starting Receive Task");
                   RestartReceive();
                   await Task.Delay(10000);
               }

           }, mainCTS.Token);
        }

        /// <summary>
        /// StopFinder is set first so the loop opens no new sessions. StopReceive then breaks each
        /// blocking ReceivePackets call, so the capture tasks can leave their using blocks.
        /// </summary>
        public void Stop()
        {
            StopFinder = true;

            Logger.Info("Stopping Finder");
            StopReceive();
            receiveCTS.Cancel();
            mainCTS.Cancel(true);

            Logger.Info("Finder Stopped");
        }

        /// <summary>
        /// Adapter ids come from the .NET interface list, and pcap devices are matched to them by
        /// substring, because the pcap device name is expected to contain the adapter id.
        /// </summary>
        private void Receive()
        {
            var adapter_ids = new List<string>();

            foreach (var ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (ni.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                {
                    foreach (UnicastIPAddressInformation ip in ni.GetIPProperties().UnicastAddresses)
                    {
                        if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            var ip_address = ip.Address.ToString();
                            if (ip_address.Contains("169.254."))
                            {
                                Logger.Info($"{ni.Name} {ni.Id} {ip.Address}");
                                adapter_ids.Add(ni.Id);
                            }
                        }
                    }
                }
            }

            IList<LivePacketDevice> allDevices = LivePacketDevice.AllLocalMachine;
            var used_devices = new List<LivePacketDevice>() {};

            for (int i = 0; i != allDevices.Count; ++i)
            {
                LivePacketDevice device = allDevices[i];
                foreach (var adapter_id in adapter_ids)
                {
                    if (device.Name.Contains(adapter_id))
                    {
                        used_devices.Add(device);
                    }
                }
            }

            for (int i = 0; i != used_devices.Count; ++i)
            {
                LivePacketDevice device = used_devices[i];

                // Each adapter gets its own task because ReceivePackets blocks. A normal return
                // sets tries to the maximum, so the adapter is not opened again. A thrown
                // exception is logged and the open is retried, up to MaxAdapterOpenTries times.
                Task.Run(() =>
                {
                int tries = 0;
                while (tries < MaxAdapterOpenTries)
                {
                    try
                    {
                        // A snapshot length of 65536 captures whole frames. Promiscuous mode also
                        // sees frames addressed to other hosts, and 1000 is the read timeout in
                        // milliseconds.
                        using (PacketCommunicator communicator =
                                device.Open(65536,
                                                PacketDeviceOpenAttributes.Promiscuous,
                                                1000))
                        {
                            // Check the MAC type
                            if (communicator.DataLink.Kind != DataLinkKind.Ethernet)
                            {
                                Logger.Error("This program works only on Ethernet networks.");
                                return;
                            }

                            using (BerkeleyPacketFilter filter = communicator.CreateFilter("udp dst port 1900"))
                            {
                                communicator.SetFilter(filter);
                            }

                            // The communicator is registered under the shared lock so that
                            // StopReceive can call Break on it from another thread. A count of 0
                            // means packets are received until Break is called.
                            lock (PacketCommunicators) PacketCommunicators.Add(communicator);
                            Logger.Info("Listening on " + device.Description + "...");
                            // Retrieve the packets
                            communicator.ReceivePackets(0, PacketHandler);
                        }
                        // Exit loop
                        tries = MaxAdapterOpenTries;
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e);
                    }
                    tries++;
                }
                });
            }
        }

        /// <summary>
        /// Line breaks are removed so the checks below work on a single line. The payload must
        /// contain "liuid:" and must contain ":9000/prireren/" at some position after the first
        /// character; both checks ignore case.
        /// </summary>
        private void PacketHandler(Packet packet)
        {
            string packet_payload = GetPacketPayload(packet);

            if (packet_payload != null)
            {
                string clean_packet_payload = Regex.Replace(packet_payload, @"\r\n?|\n", "");
                Logger.Info(clean_packet_payload);

                if (clean_packet_payload.ToLower().IndexOf("liuid:", StringComparison.Ordinal) >= 0)
                {
                    if (clean_packet_payload.ToLower().IndexOf(":9000/prireren/", StringComparison.Ordinal) > 0)
                    {
                        Logger.Info("\n Datagram: " + clean_packet_payload + "\n");

                        var prireren_autoip = GetIpAddressFromDatagram(clean_packet_payload);
                        if (prireren_autoip == null)
                            return;

                        var current_ip = updatePrireren.GetIPAddress();
                        if (current_ip != prireren_autoip)
                        {
                            if (updatePrireren.SetIPAddress(prireren_autoip))
                                PrirerenConstants.PrirerenAutoIp = updatePrireren.GetIPAddress();

                            Logger.Info("\n\n -----> IP: " + PrirerenConstants.PrirerenAutoIp + "\n\n");
                        }
                        // This runs on the capture thread, so later packets on this adapter are
                        // not handled until the ten-second pause ends.
                        Thread.Sleep(10000);
                    }
                }
            }
        }

        /// <summary>
        /// The frame is read as Ethernet carrying IPv4, and only UDP or TCP payloads are returned;
        /// other protocols give null. The payload is turned into hex and back into bytes, then
        /// decoded with the system default code page.
        /// </summary>
        private string GetPacketPayload(Packet packet)
        {
            UdpDatagram udp = null;
            TcpDatagram tcp = null;
            Datagram payload = null;

            IpV4Datagram ip = packet.Ethernet.IpV4;
            if (ip.Protocol == PcapDotNet.Packets.IpV4.IpV4Protocol.Udp)
            {
                udp = ip.Udp;
                payload = udp.Payload;
            }
            if (ip.Protocol == PcapDotNet.Packets.IpV4.IpV4Protocol.Tcp)
            {
                tcp = ip.Tcp;
                payload = tcp.Payload;
            }

            if (payload != null)
            {
                var bytes = StringToByteArray(payload.ToHexadecimalString());
                return Encoding.Default.GetString(bytes);
            }
            return null;
        }

        private const String LocationKey = "LOCATION: ";
        private static readonly int LocationKeyLength = LocationKey.Length;

        private string GetIpAddressFromDatagram(string datagram)
        {
            var idx_start = datagram.IndexOf(LocationKey, StringComparison.Ordinal);
            if (idx_start < 0) return null;

            var idx_end = datagram.IndexOf(":9000/prireren/", StringComparison.Ordinal);
            if ((idx_end < 0) || (idx_end < (idx_start + LocationKeyLength))) return null;

            Uri url;
            if (!Uri.TryCreate(datagram.Substring(idx_start + LocationKeyLength, idx_end - (idx_start + LocationKeyLength)), UriKind.Absolute, out url)) return null;
            return url.Host;
        }
        /// <summary>
        /// Reads pairs of hex digits at even offsets, so "0aff" becomes {0x0A, 0xFF}. A string of
        /// odd length throws when Substring reaches the last digit.
        /// </summary>
        public byte[] StringToByteArray(string hex)
        {
            return Enumerable.Range(0, hex.Length)
                        .Where(x => x % 2 == 0)
                        .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                        .ToArray();
        }
        /// <summary>
        /// The lock matches the one the capture tasks take when they add communicators. Clearing
        /// the list stops a later StopReceive from breaking the same sessions again.
        /// </summary>
        private void StopReceive()
        {
            foreach (var cts in CancellationTokenSources)
            {
                cts.Cancel(true);
            }

            lock (PacketCommunicators)
            {
                foreach (PacketCommunicator pc in PacketCommunicators)
                {
                    pc.Break();
                }
                PacketCommunicators.Clear();
            }
            
            CancellationTokenSources.Clear();
        }

        /// <summary>
        /// The old sessions are broken and the old token cancelled, then the method waits one
        /// second before starting a new Receive task under a fresh token.
        /// </summary>
        private void RestartReceive()
        {
            StopReceive();
            receiveCTS.Cancel();
            Thread.Sleep(1000);
            receiveCTS = new CancellationTokenSource();
            receiveTask = new Task(Receive, receiveCTS.Token);
            receiveTask.Start();
        }

        private static readonly List<CancellationTokenSource> CancellationTokenSources = new List<CancellationTokenSource>();
        private static readonly List<object> PacketCommunicators = new List<object>();
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// This field is public and static, so changing it affects the open attempts of every
        /// adapter in later Receive runs.
        /// </summary>
        public static int MaxAdapterOpenTries = 5;
        private readonly IUpdatePrireren updatePrireren;
        private Task receiveTask;

        private static bool StopFinder { get; set; }
        private static CancellationTokenSource receiveCTS = new CancellationTokenSource();
        private static CancellationTokenSource mainCTS = new CancellationTokenSource();
    }
}
