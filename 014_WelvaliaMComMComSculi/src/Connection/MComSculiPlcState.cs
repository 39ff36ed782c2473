namespace Welvalia.MCom.MComSculi.Connection
{
    /// <summary>
    /// SCULI Plc StateMapping MComSpsMonitoring Plc mc_PlcState
    /// </summary>
    public enum MComSculiPlcState
    {
        /// <summary>
        /// PLC state is unknown
        /// </summary>
        PlcStateUnknown = 0,
        /// <summary>
        /// PLC system is booting
        /// </summary>
        PlcStateSystemIsBooting = 1,
        /// <summary>
        /// PLC is up and running
        /// </summary>
        PlcStateUpAndRunning = 2,
        /// <summary>
        /// PLC shutdown
        /// </summary>
        PlcStateShutdown = 3,
        /// <summary>
        /// PLC is shut off
        /// </summary>
        PlcStateShutoff = 4,
        /// <summary>
        /// PLC is in critical state
        /// </summary>
        PlcStateCritical = 5,
        /// <summary>
        /// PLC shows an alert
        /// </summary>
        PlcStateAlert = 6,
        /// <summary>
        /// PLC is in fatal state
        /// </summary>
        PlcStateFatal = 7,
        /// <summary>
        /// PLC is waiting for a connection with a master
        /// </summary>
        PlcStateWaitingForMaster = 8,
        /// <summary>
        /// PLC has no application
        /// </summary>
        PlcMissingApplication = 9,
        /// <summary>
        /// PLC is erasing flash
        /// </summary>
        PlcFlashErasing = 10,
        /// <summary>
        /// PLC is programming flash
        /// </summary>
        PlcFlashProgramming = 11,
        /// <summary>
        /// PLC is in initial Global Can download
        /// </summary>
        PlcInitialGlobalCanDownload = 12,
        /// <summary>
        /// PLC process is suspended
        /// </summary>
        PlcProcessSuspended = 13,
        /// <summary>
        /// PLC state is undefined
        /// </summary>
        PlcStateUndefined = 14,
        /// <summary>
        /// PLC is in critical booting state
        /// </summary>
        PlcStateCriticalBooting = 15,
        /// <summary>
        /// PLC startes to init the application
        /// </summary>
        PlcStateAppinit = 16,
        /// <summary>
        /// PLC is in shutting down state
        /// </summary>
        PlcStateAppShutdown = 17,
        /// <summary>
        /// PLC is starting real time process security
        /// </summary>
        PlcStateStartingRtps = 18,
        /// <summary>
        /// PLC is initialize process security
        /// </summary>
        PlcStateCanInit = 19,
        /// <summary>
        /// PLC process is suspended from application call
        /// </summary>
        PlcStateProcessSuspended = 20,
        /// <summary>
        /// PLC is in PLC Update state
        /// </summary>
        PlcStateUpdate = 21,
        /// <summary>
        /// PLC is in emergency state
        /// </summary>
        PlcStateEmergency = 22
    }
}
