// Stand-in for PcapDotNet.Core (PcapDotNet is not served on NuGet): only the members DeviceFinder (024) calls.
// Devices, capture and filters hand on to SharpPcap (libpcap).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PcapDotNet.Packets;
using SharpPcap;

namespace PcapDotNet.Core
{
    public enum PacketDeviceOpenAttributes
    {
        None = 0,
        Promiscuous = 1
    }

    public delegate void HandlePacket(Packet packet);

    public sealed class LivePacketDevice
    {
        private readonly ILiveDevice _device;

        private LivePacketDevice(ILiveDevice device)
        {
            _device = device;
        }

        public static IList<LivePacketDevice> AllLocalMachine
        {
            get { return CaptureDeviceList.New().Select(d => new LivePacketDevice(d)).ToList(); }
        }

        public string Name { get { return _device.Name; } }

        public string Description { get { return _device.Description; } }

        public PacketCommunicator Open(int snapshotLength, PacketDeviceOpenAttributes attributes, int readTimeout)
        {
            var mode = attributes.HasFlag(PacketDeviceOpenAttributes.Promiscuous) ? DeviceModes.Promiscuous : DeviceModes.None;
            _device.Open(new DeviceConfiguration { Mode = mode, ReadTimeout = readTimeout, Snaplen = snapshotLength });
            return new PacketCommunicator(_device);
        }
    }

    public struct PcapDataLink
    {
        public PcapDataLink(DataLinkKind kind)
        {
            Kind = kind;
        }

        public DataLinkKind Kind { get; }
    }

    public sealed class BerkeleyPacketFilter : IDisposable
    {
        internal BerkeleyPacketFilter(string expression)
        {
            Expression = expression;
        }

        internal string Expression { get; }

        public void Dispose()
        {
        }
    }

    public sealed class PacketCommunicator : IDisposable
    {
        private readonly ILiveDevice _device;
        private readonly ManualResetEventSlim _stopped = new ManualResetEventSlim(false);

        internal PacketCommunicator(ILiveDevice device)
        {
            _device = device;
        }

        public PcapDataLink DataLink
        {
            get { return new PcapDataLink(_device.LinkType == PacketDotNet.LinkLayers.Ethernet ? DataLinkKind.Ethernet : DataLinkKind.Other); }
        }

        public BerkeleyPacketFilter CreateFilter(string filterValue)
        {
            // CreateFilter here only stores the expression and compiles nothing, unlike Pcap.Net,
            // which compiles the filter at this call and throws on bad syntax.
            return new BerkeleyPacketFilter(filterValue);
        }

        public void SetFilter(BerkeleyPacketFilter filter)
        {
            _device.Filter = filter.Expression;
        }

        /// <summary>
        /// Hands every captured packet to the callback until Break (count 0 = no limit).
        /// </summary>
        public void ReceivePackets(int count, HandlePacket callback)
        {
            int received = 0;
            _device.OnPacketArrival += (sender, e) =>
            {
                var raw = e.GetPacket();
                callback(new Packet(raw.LinkLayerType, raw.Data));
                if (count > 0 && Interlocked.Increment(ref received) >= count)
                    _stopped.Set();
            };
            _device.StartCapture();
            _stopped.Wait();
            _device.StopCapture();
        }

        public void Break()
        {
            _stopped.Set();
        }

        public void Dispose()
        {
            _stopped.Set();
            _device.Close();
        }
    }
}
