/*
 * Exposes an existing monitor-emulation session to COM clients through a single
 * connection-provider wrapper built around it in the constructor. Close disconnects that wrapper
 * before closing the session. The session is passed in rather than created here, yet Close still
 * closes it.
 */
using System.Runtime.InteropServices;
using Welvalia.MCom.MComSculi.Communication;
using Welvalia.MCom.MComSculi.Connection;
using Welvalia.MCom.MComSculi.Impl.Connection;
using Welvalia.MCom.Streaming;


namespace Welvalia.MCom.MComSculi.Impl.CommunicationSession
{
    [Guid("4B1650CC-BA86-45EE-B9B5-67ADECE560E3")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class SculiMonitorEmulationProvider : IMComSculiMonitoringEmulationSession
    {
        private readonly IMonitorEmulationSession _monitoringSession;
        private readonly SculiMonitorEmulationConnectionProviderWrapper _connectionProvider;


        public SculiMonitorEmulationProvider(IMonitorEmulationSession monitoringSession)
        {
            _monitoringSession = monitoringSession;
            _connectionProvider = new SculiMonitorEmulationConnectionProviderWrapper(_monitoringSession);
        }

        public ISculiMonitorEmulationConnectionProviderWrapper GetConnectionProvider()
        {
            return _connectionProvider;
        }

        public void Close()
        {
            _connectionProvider.Disconnect();
            _monitoringSession.Close();
        }
    }
}
