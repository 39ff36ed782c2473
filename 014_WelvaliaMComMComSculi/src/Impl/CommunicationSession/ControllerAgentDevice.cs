/*
 * Takes a snapshot of one detected controller: the constructor copies every property of a
 * Master5Server into read-only fields once, and each public method hands back its copy unchanged.
 * Later changes to the server object therefore do not reach an existing instance. It is the
 * element type of the array that MComSculiControllerAgent passes to the client callback. It is
 * exposed to COM without a class interface, so clients reach it only through
 * IControllerAgentDevice.
 */
using System.Globalization;
using System.Runtime.InteropServices;
using Welvalia.MCom.CommunicationLayer.Impl.Web;
using Welvalia.MCom.MComSculi.CommunicationSession;

namespace Welvalia.MCom.MComSculi.Impl.CommunicationSession
{
    [Guid("5E0F099C-93E4-4C7C-8657-47B7613DC24D")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class ControllerAgentDevice : IControllerAgentDevice
    {
        private readonly string _liuid;
        private readonly string _machineSerialNumber;
        private readonly string _controllerClass;
        private readonly string _outerCoreVersion;
        private readonly string _oemName;
        private readonly string _machineTypeSeries;
        private readonly string _machineType;
        private readonly string _specificType;
        private readonly string _controllerSerialNumber;
        private readonly decimal _softwareProjectIdentNumber;
        private readonly string _softwareProjectIndexNumber;
        private readonly string _machineClass;
        private readonly string _host;
        private readonly string _url;

        /// <summary>
        /// All values are read here rather than in the getters, so a null server throws
        /// NullReferenceException at construction.
        /// </summary>
        public ControllerAgentDevice(Master5Server server)
        {
            _liuid = server.Liuid;
            _machineSerialNumber = server.MachineSerialNumber;
            _controllerClass = server.ControllerClass;
            // The version is turned into text with the current culture, so the resulting string
            // can depend on the regional settings of the machine that runs it.
            _outerCoreVersion = server.OuterCoreVersion.ToString(CultureInfo.CurrentCulture);
            _oemName = server.OemName;
            _machineTypeSeries = server.MachineTypeSeries;
            _machineType = server.MachineType;
            _specificType = server.SpecificType;
            _controllerSerialNumber = server.ControllerSerialNumber;
            // Only the ident number keeps its numeric type as a decimal. The index number below is
            // stored as culture-formatted text, like the version.
            _softwareProjectIdentNumber = server.SoftwareProjectIdentNumber;
            _softwareProjectIndexNumber = server.SoftwareProjectIndexNumber.ToString(CultureInfo.CurrentCulture);
            _machineClass = server.MachineClass;
            _host = server.Host;
            _url = server.Url;
        }

        public string Host()
        {
            return _host;
        }

        public string Url()
        {
            return _url;
        }

        public string Liuid()
        {
            return _liuid;
        }

        public string MachineSerialNumber()
        {
            return _machineSerialNumber;
        }

        public string ControllerClass()
        {
            return _controllerClass;
        }

        public string OuterCoreVersion()
        {
            return _outerCoreVersion;
        }

        public string OemName()
        {
            return _oemName;
        }

        public string MachineTypeSeries()
        {
            return _machineTypeSeries;
        }

        public string MachineType()
        {
            return _machineType;
        }

        public string SpecificType()
        {
            return _specificType;
        }

        public string ControllerSerialNumber()
        {
            return _controllerSerialNumber;
        }

        public decimal SoftwareProjectIdentNumber()
        {
            return _softwareProjectIdentNumber;
        }

        public string SoftwareProjectIndexNumber()
        {
            return _softwareProjectIndexNumber;
        }

        public string MachineClass()
        {
            return _machineClass;
        }
    }
}
