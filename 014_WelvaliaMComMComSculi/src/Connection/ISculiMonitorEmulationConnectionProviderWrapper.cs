using System;
using Welvalia.MCom.MComSculi.Impl.Connection;
using System.Runtime.InteropServices;

namespace Welvalia.MCom.MComSculi.Connection
{
    /// <summary>
    /// Provides the SCULI Monitoring Emulation connection provider interface.
    /// </summary>
    [Guid("D778957B-493B-4BFD-BAE1-0704935D3FF2")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface ISculiMonitorEmulationConnectionProviderWrapper
    {
        /// <summary>
        /// Callback pointers are passed as integers from native code.
        /// </summary>
        void SetConnectionStateChangedEventListener(int callbackPointer);

        void SetLogoutEventListener(int callbackPointer);

        void ConnectToLidatMachine(String shortLiuid);

        /// <summary>
        /// Each Prepare call takes the keep-alive interval for its link type, matching the
        /// session's MonitorEmulationEnqAckInterval values.
        /// </summary>
        void PrepareEthernetConnection(int controllerComPort, String promptType, int enqAckInterval);

        void PrepareSerialConnection(int controllerComPort, String promptType, int enqAckInterval);

        /// <summary>
        /// Same shape as the Ethernet and serial variants, for Lidat links.
        /// </summary>
        void PrepareLidatConnection(Int32 controllerComPort, String promptType, int enqAckInterval);

        Boolean Connected { get; }

        void Disconnect();

        /// <summary>
        /// The flag selects the logout variant for the protocol in use.
        /// </summary>
        void LogoutFromSpsProtocol(bool isPrireren);

        /// <summary>
        /// Gets the connection baudrate or negotiates a new one between controller and API.
        /// </summary>
        Int32 Baudrate { get; set; }

        /// <summary>
        /// Sends data to controller.
        /// Only usable with monitor emulation sessions.
        /// </summary>
        /// <param name="bytes">byte array to send to controller</param>
        void Send(byte[] bytes);

        /// <summary>
        /// Registration point for data received event
        /// </summary>
        void SetDataReceivedEventListener(Int32 callbackPointer);

        /// <summary>
        /// Gets the access level.
        /// </summary>
        String AccessLevel { get; }

        /// <summary>
        /// Gets or sets the liuid of the controller.
        /// </summary>
        String Liuid { get; set; }

        /// <summary>
        /// Managed delegate overload of SetDataReceivedEventListener(Int32).
        /// </summary>
        void SetDataReceivedEventListener(Impl.Connection.NativeCallback callback);
    }
}
