// Stand-in for the MCom core library: connection states and events (Welvalia.MCom.Connection),
// the socket a session runs on (Welvalia.MCom.Internal.Connection.ISocket) and the Lidat
// bridge's device and certificate records.
using System;
using Welvalia.MCom.Simulation;

namespace Welvalia.MCom.Connection
{
    /// <summary>States a connection passes through; monitor sessions use the upper-case names.</summary>
    public enum ConnectionState
    {
        None,
        Connecting,
        ConnectionOpening,
        ConnectionStarting,
        ConnectionOpen,
        Open,
        Connected,
        Polling,
        PollingScan,
        ConnectionBlocked,
        WaitToBeCalled,
        ConnectionClosing,
        Disconnecting,
        Closed,
        ConnectionNotConnected,
        DisConnected,
        Error,
        ConnectedToLidat,
        WaitingForLidatMachine,
        LidatBridgeSocketInit,
        LidatBridgeSocketReady,
        LidatBridgeSocketConnected,
        LidatBridgeHeaderSend,
        LidatBridgeConnectToMachine,
        LidatBridgeMachineConnected,
        LidatBridgeConnected,
        LidatBridgeVpnConnected,
        LidatBridgeControllerDetected,
        LidatBridgeReconnecting,
        CN_NOT_CONNECTED,
        CONNECTING,
        CONNECTED,
        DISCONNECTING,
        DISCONNECTED,
        ERROR,
        READ,
        WRITE,
        WAITING
    }

    /// <summary>Names the part of the communication layer that raised a state change.</summary>
    public class ConnectionStateChangedEventSource
    {
        public ConnectionStateChangedEventSource(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class ConnectionStateChangedEventArgs : EventArgs
    {
        public ConnectionStateChangedEventArgs(ConnectionStateChangedEventSource source, ConnectionState state, MComRuntimeError error, object data)
        {
            Source = source;
            State = state;
            Error = error;
            Data = data;
        }

        public ConnectionStateChangedEventSource Source { get; }
        public ConnectionState State { get; }
        public MComRuntimeError Error { get; }
        public object Data { get; }
    }

    public delegate void ConnectionStateChangedEventHandler(object sender, ConnectionStateChangedEventArgs args);

    /// <summary>Bytes received on a connection.</summary>
    public class ConnectionDataEventArgs : EventArgs
    {
        public ConnectionDataEventArgs(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; }
    }

    public delegate void ConnectionDataEventHandler(object sender, ConnectionDataEventArgs args);

    /// <summary>A certificate on a token, as the Lidat bridge lists it.</summary>
    public interface ICertificateToken
    {
        string Subject { get; set; }
        string Thumb { get; set; }
        string TokenName { get; set; }
        string TokenType { get; set; }
        string TokenSerialNumber { get; set; }
        string TokenSerializedId { get; set; }
        string DateFrom { get; set; }
        string DateTo { get; set; }
        string Issuer { get; set; }
        bool IsActiveCertificate { get; set; }
    }

    /// <summary>A machine or modem known to the Lidat service.</summary>
    public interface ILidatDevice
    {
        string MachineType { get; }
        string Manufactorer { get; }
        string MachineSize { get; }
        string SalesType { get; }
        string SpecificType { get; }
        string Serial { get; }
        string LiuidV2 { get; }
        string Identifier { get; }
    }
}

namespace Welvalia.MCom.ConnectionLayer.Internal.LidatConnection
{
    public class CertificateToken : Welvalia.MCom.Connection.ICertificateToken
    {
        public string Subject { get; set; }
        public string Thumb { get; set; }
        public string TokenName { get; set; }
        public string TokenType { get; set; }
        public string TokenSerialNumber { get; set; }
        public string TokenSerializedId { get; set; }
        public string DateFrom { get; set; }
        public string DateTo { get; set; }
        public string Issuer { get; set; }
        public bool IsActiveCertificate { get; set; }
    }

    public class LidatDevice : Welvalia.MCom.Connection.ILidatDevice
    {
        public string MachineType { get; set; }
        public string Manufactorer { get; set; }
        public string MachineSize { get; set; }
        public string SalesType { get; set; }
        public string SpecificType { get; set; }
        public string Serial { get; set; }
        public string LiuidV2 { get; set; }
        public string Identifier { get; set; }
    }
}

namespace Welvalia.MCom.Internal.Connection
{
    /// <summary>The open link of a session to its controller; a monitor emulation session can take it over.</summary>
    public interface ISocket
    {
        bool IsOpen { get; }
        void Close();
    }

    public class ControllerSocket : ISocket
    {
        public ControllerSocket(ControllerLink link)
        {
            Link = link;
        }

        public ControllerLink Link { get; }

        public bool IsOpen
        {
            get { return Link.IsOpen; }
        }

        public void Close()
        {
            Link.Close();
        }
    }
}
