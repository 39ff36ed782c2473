using Welvalia.MCom.SpsMonitoring.Connection;

namespace Welvalia.MCom.MComSculi.Connection
{
    /// <summary>
    /// Sculi Connection States mapping MComSpsMonitoring Connection States
    /// </summary>
    public enum MComSculiConnectionState
    {
        /// <summary>
        /// Mapping of MComSpsMonitoring connection state ConnectionState.Connected
        /// </summary>
        Connected = 0,
        /// <summary>
        /// Mapping of MComSpsMonitoring connection state ConnectionState.Connecting
        /// </summary>
        Connecting = 1,
        /// <summary>
        /// Mapping of MComSpsMonitoring connection state ConnectionState.Disconnected
        /// </summary>
        Disconnected = 2,
        /// <summary>
        /// Mapping of MComSpsMonitoring connection state ConnectionState.Disconnecting
        /// </summary>
        Disconnecting = 3,
        /// <summary>
        /// Mapping of MComSpsMonitoring connection state ConnectionState.Error
        /// </summary>
        Error = 4,
        /// <summary>
        /// Mapping of MComSpsMonitoring connection state ConnectionState.None
        /// </summary>
        None = 5,
        /// <summary>
        /// Mapping of MComSpsMonitoring connection state ConnectionState.OpenVpnInitial
        /// </summary>
        OpenVpnInitial = 6,
        /// <summary>
        /// Mapping of MComSpsMonitoring connection state ConnectionState.OpenVpnError
        /// </summary>
        OpenVpnError = 7,
        /// <summary>
        /// Mapping of MComSpsMonitoring connection state ConnectionState.OpenVpnReadToken
        /// </summary>
        OpenVpnReadToken = 8,
        /// <summary>
        /// Mapping of MComSpsMonitoring connection state ConnectionState.OpenVpnConnected
        /// </summary>
        OpenVpnConnected = 9,
        /// <summary>
        /// Mapping of MComSpsMonitoring connection state ConnectionState.OpenVpnSendHoldRelease
        /// </summary>
        OpenVpnSendHoldRelease = 10,
        /// <summary>
        /// Mapping of MComSpsMonitoring connection state ConnectionState.OpenVpnSendPassword
        /// </summary>
        OpenVpnSendPassword = 11,
        /// <summary>
        /// Mapping of MComSpsMonitoring connection state ConnectionState.OpenVpnSendStateCommand
        /// </summary>
        OpenVpnSendStateCommand = 12,
        /// <summary>
        /// Mapping of MComSpsMonitoring connection state ConnectionState.OpenVpnSendHoldReleaseWaitForPassword
        /// </summary>
        OpenVpnSendHoldReleaseWaitForPassword = 13,
        /// <summary>
        /// Mapping of MComSpsMonitoring connection state ConnectionState.OpenVpnDisconnected
        /// </summary>
        OpenVpnDisconnected = 14,
        /// <summary>
        /// Mapping of SPS Monitoring connection state ConnectionState.LidatConnectionInit
        /// </summary>
        LidatConnectionInit = 15,
        /// <summary>
        /// Mapping of SPS Monitoring connection state ConnectionState.LidatConnectionConnectingVpn
        /// </summary>
        LidatConnectionConnectingVpn = 16,
        /// <summary>
        /// Mapping of SPS Monitoring connection state ConnectionState.LidatConnectionReady
        /// </summary>
        LidatConnectionReady = 17,
        /// <summary>
        /// Mapping of SPS Monitoring connection state ConnectionState.LidatConnectionError
        /// </summary>
        LidatConnectionError = 18,
        /// <summary>
        /// Mapping of SPS Monitoring connection state ConnectionState.LidatConnectionCancel
        /// </summary>
        LidatConnectionCancel = 19,
        /// <summary>
        /// Mapping of SPS Monitoring connection state ConnectionState.LidatConnectionTimeout
        /// </summary>
        LidatConnectionTimeout = 20,
        /// <summary>
        /// Mapping of SPS Monitoring connection state ConnectionState.LidatConnectionConnected
        /// </summary>
        LidatConnectionConnected = 21,
        /// <summary>
        /// Mapping of SPS Monitoring connection state ConnectionState.LidatConnectionDisconnected
        /// </summary>
        LidatConnectionDisconnected = 22,
        /// <summary>
        /// Mapping of SPS Monitoring connection state ConnectionState.LidatConnectToMachine
        /// </summary>
        LidatConnectToMachine = 23,
        /// <summary>
        /// Mapping of SPS Monitoring connection state ConnectionState.WaitForMachineConnectToBridge
        /// </summary>
        WaitForMachineConnectToBridge = 24,
        /// <summary>
        /// Mapping of SPS Monitoring connection state ConnectionState.ConnectingToVpnSocket
        /// </summary>
        ConnectingToVpnSocket = 25,
        /// <summary>
        /// Mapping of SPS Monitoring connection state ConnectionState.ConnectedToVpnSocket
        /// </summary>
        ConnectedToVpnSocket = 26,
        /// <summary>
        /// Mapping of SPS Monitoring connection state ConnectionState.LiuidChangedError
        /// </summary>
        LiuidChangedError = 27,
        /// <summary>
        /// Mapping of SPS Monitoring connection state ConnectionState.SetAccessCodeError
        /// </summary>
        SetAccessCodeError = 28,
        /// <summary>
        /// Mapping of SPS Monitoring connection state ConnectionState.SocketConnected
        /// </summary>
        SocketConnected = 29,

        /// <summary>
        /// Mapping of SPS Monitoring connection state ConnectionState.VpnConnectionBridgeHeaderAlreadySend
        /// </summary>
        BridgeHeaderSend = 30,

        /// <summary>
        /// Mapping of SPS Monitoring connection state ConnectionState.ControllerDetected
        /// </summary>
        ControllerDetected = 31
    }
}
