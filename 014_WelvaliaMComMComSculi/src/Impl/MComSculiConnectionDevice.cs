/*
 * Describes one device for connecting and scanning: its transport settings plus the identity of
 * its machine and controller. A non-empty LIUID marks the scan as succeeded and is parsed into
 * colon-separated fields by position. The first field, PME1.ID or PME1.ID2, chooses which field
 * layout applies. An empty LIUID gives the state Scanning and leaves every field unset. All other
 * values have public setters, so callers may overwrite parsed fields afterwards.
 */
using System;
using System.Runtime.InteropServices;
using Welvalia.MCom.MComSculi.Impl.Connection;
using Welvalia.MCom.MComSculi.Impl.Utility;

namespace Welvalia.MCom.MComSculi.Impl
{
    /// <summary>
    /// With ClassInterfaceType.None, COM clients see only IMComSculiConnectionDevice.
    /// </summary>
    [ComVisible(true)]
    [Guid("34B2023C-2A70-4494-B149-FA1A8A5278B1")]
    [ClassInterface(ClassInterfaceType.None)]
    public class MComSculiConnectionDevice : IMComSculiConnectionDevice
    {
        private MComConnectionType _connectionType;
        private int _port;
        private int _baudrate;
        private string _ipAddress;
        private string _specificType;
        private string _controllerSerialNumber;
        private string _controllerClass;
        private string _controllerType;
        private string _series;
        private string _machineType;
        private string _machineSerialNumber;
        private string _liuid;
        private string _systemSoftwareVersion;
        private string _softwareProjectIdentNumber;
        private string _softwareProjectIndexNumber;
        private string _machineClass;
        private string _oemName;
        /// <summary>
        /// The constructor replaces this value with either ScanSucceeded or Scanning.
        /// </summary>
        private ScanDeviceState _state = ScanDeviceState.None;

        public MComSculiConnectionDevice(string liuid)
        {

            // Any non-empty string counts as a successful scan. If its tag matches neither layout,
            // only Liuid and State are set.
            if (liuid != "")
            {
                _state = ScanDeviceState.ScanSucceeded;
                _liuid = liuid;
                // For example, PME1.ID:A:B splits into three parts. Only machine class A and
                // machine type B are set, and every other parsed field stays null.
                String[] split = liuid.Split(new Char[] { ':' });

                // The loop only reaches indexes that exist, so a short LIUID fills the leading
                // fields and never reads past the end. Parts beyond index 10 for ID, or 12 for
                // ID2, are ignored. Index 0 is the tag itself and has no case.
                for (int i = 0; i < split.Length; i++)
                {
                    // The tag comparison is exact and case-sensitive. This layout has no OEM name
                    // or series, so specific type is at index 3 and every later field sits two
                    // places earlier than in ID2.
                    if (split[0] == "PME1.ID")
                    {
                        switch (i)
                        {
                            case 1:
                                _machineClass = split[1];
                                break;
                            case 2:
                                _machineType = split[2];
                                break;
                            case 3:
                                _specificType = split[3];
                                break;
                            case 4:
                                _machineSerialNumber = split[4];
                                break;
                            case 5:
                                _controllerClass = split[5];
                                break;
                            case 6:
                                _controllerType = split[6];
                                break;
                            case 7:
                                _controllerSerialNumber = split[7];
                                break;
                            case 8:
                                _systemSoftwareVersion = split[8];
                                break;
                            case 9:
                                _softwareProjectIdentNumber = split[9];
                                break;
                            case 10:
                                _softwareProjectIndexNumber = split[10];
                                break;
                        }
                    }
                    else if (split[0] == "PME1.ID2")
                    {
                        // ID2 puts the OEM name at 3 and the series at 4, which shifts the rest by
                        // two. For example, the controller serial is split[9] here but split[7]
                        // for ID.
                        switch (i)
                        {
                            case 1:
                                _machineClass = split[1];
                                break;
                            case 2:
                                _machineType = split[2];
                                break;
                            case 3:
                                _oemName = split[3];
                                break;
                            case 4:
                                _series = split[4];
                                break;
                            case 5:
                                _specificType = split[5];
                                break;
                            case 6:
                                _machineSerialNumber = split[6];
                                break;
                            case 7:
                                _controllerClass = split[7];
                                break;
                            case 8:
                                _controllerType = split[8];
                                break;
                            case 9:
                                _controllerSerialNumber = split[9];
                                break;
                            case 10:
                                _systemSoftwareVersion = split[10];
                                break;
                            case 11:
                                _softwareProjectIdentNumber = split[11];
                                break;
                            case 12:
                                _softwareProjectIndexNumber = split[12];
                                break;
                        }
                    }
                }
            }
            else
            {
                // An empty LIUID means no identity has been reported yet.
                _state = ScanDeviceState.Scanning;
            }
        }
        /// <summary>
        /// Read-only, so only the constructor decides the scan state.
        /// </summary>
        public ScanDeviceState State
        {
            get
            {
                return _state;
            }
        }
        /// <summary>
        /// The transport settings are never filled from the LIUID. They keep their defaults, zero
        /// or null, until a caller assigns them.
        /// </summary>
        public MComConnectionType ConnectionType
        {
            get { return _connectionType; }
            set { _connectionType = value; }
        }

        public int Port
        {
            get { return _port; }
            set { _port = value; }
        }

        public int Baudrate
        {
            get { return _baudrate; }
            set { _baudrate = value; }
        }

        public string IpAddress
        {
            get { return _ipAddress; }
            set { _ipAddress = value; }
        }

        public string MachineClass
        {
            get { return _machineClass; }
            set { _machineClass = value; }
        }

        /// <summary>
        /// OemName and Series are parsed only from the ID2 layout. For ID, they stay null unless
        /// set.
        /// </summary>
        public string OemName
        {
            get { return _oemName; }
            set { _oemName = value; }
        }

        public string Series
        {
            get { return _series; }
            set { _series = value; }
        }

        public string MachineType
        {
            get { return _machineType; }
            set { _machineType = value; }
        }

        public string SpecificType
        {
            get { return _specificType; }
            set { _specificType = value; }
        }

        public string MachineSerialNumber
        {
            get { return _machineSerialNumber; }
            set { _machineSerialNumber = value; }
        }

        public string ControllerClass
        {
            get { return _controllerClass; }
            set { _controllerClass = value; }
        }

        public string ControllerType
        {
            get { return _controllerType; }
            set { _controllerType = value; }
        }

        public string ControllerSerialNumber
        {
            get { return _controllerSerialNumber; }
            set { _controllerSerialNumber = value; }
        }

        public string SystemSoftwareVersion
        {
            get { return _systemSoftwareVersion; }
            set { _systemSoftwareVersion = value; }
        }

        public string SoftwareProjectIdentNumber
        {
            get { return _softwareProjectIdentNumber; }
            set { _softwareProjectIdentNumber = value; }
        }

        public string SoftwareProjectIndexNumber
        {
            get { return _softwareProjectIndexNumber; }
            set { _softwareProjectIndexNumber = value; }
        }

        /// <summary>
        /// The LIUID the constructor was given, when it was not empty.
        /// </summary>
        public string Liuid
        {
            get { return _liuid; }
            // Assigning a new value does not reparse it, so the string and the parsed fields can
            // diverge.
            set { _liuid = value; }
        }
    }
}
