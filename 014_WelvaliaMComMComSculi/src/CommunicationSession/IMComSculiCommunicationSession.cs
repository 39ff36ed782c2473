using Welvalia.MCom.MComSculi.Connection;
using Welvalia.MCom.MComSculi.Messages;
using Welvalia.MCom.MComSculi.Files;
using Welvalia.MCom.MComSculi.Variable;
using System;
using System.Runtime.InteropServices;
namespace Welvalia.MCom.MComSculi.CommunicationSession
{
    /// <summary>
    /// Provides the SCULI Communication Session connection interface.
    /// </summary>
    [Guid("DA21D8CD-90A6-4134-A6A3-0ABB14899177")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IMComSculiCommunicationSession
    {
        /// <summary>
        /// Gets the connection provider wrapper.
        /// </summary>
        ISculiSpsMonitoringConnectionProviderWrapper GetConnectionProvider();

        /// <summary>
        /// Gets the variable provider. Variables are used to retrieve actual values from the controller and to write values to the controller.
        /// </summary>
        ISculiVariableProviderWrapper GetVariableProvider();

        /// <summary>
        /// Gets the file provider.
        /// </summary>
        ISculiFileProviderWrapper GetFileProvider();

        /// <summary>
        /// Gets the message provider for retrieving messages.
        /// Prerequisite for this call is that the message provider is aligned with the connection parameters. 
        /// This will be done by calling the RetrieveMessages() function of the received message provider.
        /// This function call synchronous and the message provider will be aligned (controller message file version, controller language).
        /// </summary>
        ISculiMessageProviderWrapper GetMessageProvider();

        /// <summary>
        /// Gives access to serial and Ethernet scanning for controllers.
        /// </summary>
        ISculiConnectionScanner GetConnectionScanner();

        #region SCULI APIS for LUNA
        /// <summary>
        /// Sets the controller language retrieved by the Message Provider, because it is not detectable using SPS Monitoring/Invoke.
        /// </summary>
        /// <param name="language">The language.</param>
        void SetMessageProviderLanguage(string language);

        /// <summary>
        /// The Communication Session only starts the reading thread without sending any other commands to the controller.
        /// </summary>
        void ActivateTransparentChannel();

        /// <summary>
        /// 	Get the Enq/Ack interval in milli seconds needed to emulate the monitoring communication.
        /// As the MCom Sculi API is not afull replacement for the monitoring API the Enq/Ack command from or to the controller has to send to keep the communication alive.
        /// Interval depends on the type of communication to the controller used.
        /// </summary>
        int MonitorEmulationEnqAckIntervalEthernet { get; }
        /// <summary>
        /// Interval in milliseconds for serial links; each link type has its own value.
        /// </summary>
        int MonitorEmulationEnqAckIntervalSerial { get; }
        /// <summary>
        /// Interval in milliseconds for Lidat links.
        /// </summary>
        int MonitorEmulationEnqAckIntervalLidat { get; }
        #endregion

        /// <summary>
        /// 	Closes all internally opened resources.
        /// </summary>
        void Close();
    }

}
