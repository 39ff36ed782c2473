/*
 * Serves as the COM-visible entry object that sets up log4net and the platform layer each time it
 * is constructed, hands out new communication sessions and controller agents, and turns a
 * connected communication session into a monitor emulation session. On the transparent-channel
 * path, the session's variable reading, reconnecting and watchdog are stopped before its socket is
 * reused to build the emulation session. Close serialises its work on a per-instance lock and
 * clears the caller's session reference through a ref parameter.
 */
using System.Runtime.InteropServices;
using System;
using System.IO;
using log4net.Config;
using Welvalia.MCom.CommunicationLayer;
using Welvalia.MCom.CommunicationLayer.NETFramework;
using Welvalia.MCom.MComSculi.Communication;
using Welvalia.MCom.MComSculi.CommunicationSession;
using Welvalia.MCom.MComSculi.Impl.Connection;
using Welvalia.MCom.SpsMonitoring;
using Welvalia.MCom.Internal.Connection;

namespace Welvalia.MCom.MComSculi.Impl.CommunicationSession
{
    /// <summary>
    /// COM-Objekt
    /// </summary>
    [Guid("CD553CE0-DAD8-4688-BC73-B09EE5200555")]
    [ClassInterface(ClassInterfaceType.None), ComVisible(true)]
    public class MComSculi : IMComSculi
    {
        /// <summary>
        /// Serialises Close calls made on this instance.
        /// </summary>
        private readonly object _lock = new object();

        public MComSculi()
        {
            // The config file is found relative to the process's current working directory, not
            // the assembly location, so the Lib subfolder must sit below whatever directory the
            // host was started from.
            Uri location = new Uri(Path.Combine(Environment.CurrentDirectory, "Lib", "Welvalia.MCom.MComSculi.dll.config"));
            XmlConfigurator.Configure(location);
            // Installs the .NET Framework platform implementation before any session is created
            // through this object.
            PlatformDependencies.SetInstance(new DotNetFrameworkPlatformDependencies());
        }


        /// <summary>
        /// Erzeugt eine neue IMComSculiCommunicationSession 
        /// </summary>
        /// <returns>Neue IMComSculiCommunicationSession </returns>
        public IMComSculiCommunicationSession CreateCommunicationSession()
        {
            return new MComSculiCommunicationSession();
        }

        public IMComSculiMonitoringEmulationSession TransparentChannel(IMComSculiCommunicationSession sculiCommunicationSession, IMComSculiMonitoringEmulationSession monitorEmulationSession, MComConnectionType connectionType)
        {
            // If the session is not connected, null is returned whatever emulation session was
            // passed in.
            if (sculiCommunicationSession.GetConnectionProvider().Connected)
            {
                // An existing emulation session is passed back unchanged; a new one is built only
                // when none is given.
                if (monitorEmulationSession == null)
                {
                    sculiCommunicationSession.GetVariableProvider().StopVariableReadForceState();
                    sculiCommunicationSession.GetConnectionProvider().StopReconnecting();
                    // The cast requires the concrete type created by CreateCommunicationSession;
                    // any other implementation of the interface throws InvalidCastException here.
                    MComSculiCommunicationSession session = (MComSculiCommunicationSession)sculiCommunicationSession;
                    session.StopWatchdog();
                    ISocket socket = session.Socket;
                    // Reading, reconnecting and the watchdog have already been stopped at this
                    // point, so a missing socket returns null with the session left in that
                    // stopped state.
                    if (socket == null)
                    {
                        return null;
                    }
                    monitorEmulationSession = new SculiMonitorEmulationProvider(new MComApplication().CreateMonitorEmulationSession(socket));
                    // Each connection type passes the original session's controller port and
                    // prompt type plus its own MonitorEmulationEnqAckInterval value; a type not
                    // listed here leaves the new session without a Prepare call.
                    switch (connectionType)
                    {
                        case MComConnectionType.CnfEthernet:
                            monitorEmulationSession.GetConnectionProvider().PrepareEthernetConnection(sculiCommunicationSession.GetConnectionProvider().ControllerPort(),
                            sculiCommunicationSession.GetConnectionProvider().PromptType(), sculiCommunicationSession.MonitorEmulationEnqAckIntervalEthernet);
                            break;
                        case MComConnectionType.CnfRs232:
                            monitorEmulationSession.GetConnectionProvider().PrepareSerialConnection(sculiCommunicationSession.GetConnectionProvider().ControllerPort(),
                            sculiCommunicationSession.GetConnectionProvider().PromptType(), sculiCommunicationSession.MonitorEmulationEnqAckIntervalSerial);
                            break;
                        case MComConnectionType.CnfLidat:
                            monitorEmulationSession.GetConnectionProvider().PrepareLidatConnection(sculiCommunicationSession.GetConnectionProvider().ControllerPort(),
                            sculiCommunicationSession.GetConnectionProvider().PromptType(), sculiCommunicationSession.MonitorEmulationEnqAckIntervalLidat);
                            break;
                    }
                }
                return monitorEmulationSession;
            }
            return null;
        }

        /// <summary>
        /// Schließt die Sculi und zugehörige Sessions
        /// </summary>
        /// <param name="_sculiCommunicationSession">SculiCommunicationSession</param>
        /// <param name="_monitorEmulationSession">MonitoringEmulationSession</param>
        public void Close(ref IMComSculiCommunicationSession _sculiCommunicationSession, ref IMComSculiMonitoringEmulationSession _monitorEmulationSession)
        {
            lock(_lock)
            {
                // A null reference is ignored, and after closing the caller's variable is set to
                // null through ref, so a repeated Close does nothing.
                if (_sculiCommunicationSession != null)
                {
                    _sculiCommunicationSession.Close();
                    _sculiCommunicationSession = null;
                }
            }
        }

        /// <summary>
        /// Erzeugt eine neue IMComSculiControllerAgent
        /// </summary>
        /// <returns>Neue IMComSculiControllerAgent</returns>
        public IMComSculiControllerAgent CreateControllerAgent()
        {
            return new MComSculiControllerAgent();
        }
    }
}
