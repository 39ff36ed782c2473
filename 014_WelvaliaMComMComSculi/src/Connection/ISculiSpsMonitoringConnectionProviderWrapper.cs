using System;
using Welvalia.MCom.MComSculi.Impl.Connection;
using Welvalia.MCom.MComSculi.Impl.Utility;
using Welvalia.MCom.SpsMonitoring.Connection;
using System.Runtime.InteropServices;
using Welvalia.MCom.SpsMonitoring.Lidat;
using Welvalia.MCom.SpsMonitoring.Lidat.OpenId;

namespace Welvalia.MCom.MComSculi.Connection
{
    /// <summary>
    /// Provides the SCULI Monitoring connection provider interface.
    /// </summary>
    [Guid("69BE5D5A-D1C7-4505-9A00-0A5A3AB747E6")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface ISculiSpsMonitoringConnectionProviderWrapper
    {
        /// <summary>
        /// Registration point for connection state changed event
        /// </summary>
        void SetConnectionStateChangedEventListener(Int32 callbackPointer);

        /// <summary>
        /// Receives the code from RetrieveSystemCodeFromController, together with any error.
        /// </summary>
        void SetRetrieveSystemCodeEventListener(Int32 callbackPointer);

        /// <summary>
        /// Receives the result of SetAccessLevel as an error object.
        /// </summary>
        void SetAccessCodeEventListener(Int32 callbackPointer);

        /// <summary>
        /// Receives the result of SetBaudrate as an error object.
        /// </summary>
        void SetBaudrateEventListener(Int32 callbackPointer);

        /// <summary>
        /// Passed as a string, so the caller formats the number.
        /// </summary>
        void SetConnectionTimeoutFactor(String connectionTimeoutFactor);

        /// <summary>
        /// Connection is asynchronous; progress and result arrive through the state changed
        /// listener.
        /// </summary>
        void ConnectEthernetAsync(SculiControllerType controllerType, string ip, Int32 port, Int32 tokenHardwareType, string pathToLicenseFile, String certificateSerialNumber, String iSoLanguage);

        /// <summary>
        /// The preferred baudrate is a starting point; the baudrate actually used is read from
        /// Baudrate.
        /// </summary>
        void ConnectSerialAsync(Int32 port, Int32 preferedBaudrate, int tokenHardwareType, String pathToLicenseFile, String certificateSerialNumber, String iSoLanguage);

        /// <summary>
        /// Connects over the remote Lidat link using the short LIUID of the machine.
        /// </summary>
        void ConnectToLidatMachineEthernetAsync(String shortLiuid, String eTokenPassword, string pathToLicenseFile, String certificateSerialNumber, String iSoLanguage);

        IMComSculiLidatConnection GetLidatConnection();

        /// <summary>
        /// tells if SCULI is connected to the controller.
        /// </summary>
        Boolean Connected { get; }

        String Liuid { get; }

        String SystemCode { get; }

        /// <summary>
        /// Returned as a plain integer rather than an enum.
        /// </summary>
        int ConnectionKind { get; }

        void SetBaudrate(int baudrate);

        void RetrieveSystemCodeFromController();

        void SetAccessLevel(string accessCode);

        /// <summary>
        /// Like SetAccessLevel, but limited to the named interface.
        /// </summary>
        void SetAccessLevelForInterface(string interfaceName, string accessCode);

        bool AccessLevelActivated { get; }

        /// <summary>
        /// Reports whether the controller LIUID differs from the one already known.
        /// </summary>
        Boolean LiuidChanged();

        void CancelConnecting();
        
        void Disconnect();

        SculiControllerType ControllerType { get; }

        /// <summary>
        /// Gets the connection baudrate or negotiates a new one between controller and SCULI.
        /// </summary>
        Int32 Baudrate { get; }

        Boolean LoggedIn { get; }

        /// <summary>
        /// Set the max. Controller user level for the current session.
        /// </summary>
        Int32 SetControllerUserLevel();

        /// <summary>
        /// Stops automatic reconnect attempts without disconnecting.
        /// </summary>
        void StopReconnecting();

        string ControllerInterface();

        Int32 ControllerPort();

        string PromptType();

        String ActiveTicketId { get; }

        /// <summary>
        /// Managed delegate overload of the integer pointer registration above.
        /// </summary>
        void SetConnectionStateChangedEventListener(SpsStateChangedEvent callbackPointer);

        /// <summary>
        /// Reports whether the controller is in emergency mode.
        /// </summary>
        Boolean IsEmergencyMode();

        /// <summary>
        /// Managed delegate overload of SetAccessCodeEventListener(Int32).
        /// </summary>
        void SetAccessCodeEventListener(SetAccessCodeEvent callback);
    }
}
