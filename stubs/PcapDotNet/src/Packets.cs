// Stand-in for PcapDotNet.Packets (PcapDotNet is not served on NuGet): only the members DeviceFinder (024) calls.
// Parsing hands on to PacketDotNet.
using System.Linq;
using PcapDotNet.Packets.Ethernet;

namespace PcapDotNet.Packets
{
    public enum DataLinkKind
    {
        Ethernet,
        Other
    }

    public class Datagram
    {
        private readonly byte[] _bytes;

        public Datagram(byte[] bytes)
        {
            _bytes = bytes ?? new byte[0];
        }

        public string ToHexadecimalString()
        {
            return string.Concat(_bytes.Select(b => b.ToString("x2")));
        }
    }

    public sealed class Packet
    {
        private readonly PacketDotNet.Packet _packet;

        public Packet(PacketDotNet.LinkLayers linkLayer, byte[] data)
        {
            _packet = PacketDotNet.Packet.ParsePacket(linkLayer, data);
        }

        public EthernetDatagram Ethernet
        {
            get { return new EthernetDatagram(_packet.Extract<PacketDotNet.EthernetPacket>()); }
        }
    }
}

namespace PcapDotNet.Packets.Ethernet
{
    using PcapDotNet.Packets.IpV4;

    public sealed class EthernetDatagram : Datagram
    {
        private readonly PacketDotNet.EthernetPacket _ethernet;

        internal EthernetDatagram(PacketDotNet.EthernetPacket ethernet) : base(ethernet?.Bytes)
        {
            _ethernet = ethernet;
        }

        public IpV4Datagram IpV4
        {
            get { return new IpV4Datagram(_ethernet?.Extract<PacketDotNet.IPv4Packet>()); }
        }
    }
}

namespace PcapDotNet.Packets.IpV4
{
    using PcapDotNet.Packets.Transport;

    public enum IpV4Protocol
    {
        Tcp = 6,
        Udp = 17
    }

    public sealed class IpV4Datagram : Datagram
    {
        private readonly PacketDotNet.IPv4Packet _ip;

        internal IpV4Datagram(PacketDotNet.IPv4Packet ip) : base(ip?.Bytes)
        {
            _ip = ip;
        }

        public IpV4Protocol Protocol { get { return _ip == null ? 0 : (IpV4Protocol)(int)_ip.Protocol; } }

        public UdpDatagram Udp { get { return new UdpDatagram(_ip?.Extract<PacketDotNet.UdpPacket>()?.PayloadData); } }

        public TcpDatagram Tcp { get { return new TcpDatagram(_ip?.Extract<PacketDotNet.TcpPacket>()?.PayloadData); } }
    }
}

namespace PcapDotNet.Packets.Transport
{
    public sealed class UdpDatagram : Datagram
    {
        /// <summary>
        /// Here and in TcpDatagram, the datagram's own bytes are only the transport payload, so
        /// calling ToHexadecimalString on it matches Payload. In Pcap.Net these datagrams span the
        /// UDP or TCP header too.
        /// </summary>
        internal UdpDatagram(byte[] payload) : base(payload)
        {
            Payload = new Datagram(payload);
        }

        public Datagram Payload { get; }
    }

    public sealed class TcpDatagram : Datagram
    {
        internal TcpDatagram(byte[] payload) : base(payload)
        {
            Payload = new Datagram(payload);
        }

        public Datagram Payload { get; }
    }
}
