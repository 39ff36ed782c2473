using Cross.Attributes;

namespace Cross.Enums
{
    /// <summary>
    /// MSB Type enumeration
    /// </summary>
    public enum MsbTypeEnum
    {
        /// <summary>
        /// This represents MSB Type Release
        /// </summary>
        [Style("MsbTypeMsbIcon")]
        Release,
        /// <summary>
        /// This represents MSB Type Backup
        /// </summary>
        [Style("MsbTypeBackupIcon")]
        Backup,
        /// <summary>
        /// This represents MSB Type Recovery
        /// </summary>
        [Style("MsbTypeBackupIcon")]
        Recovery,
        /// <summary>
        /// This represents MSB Type Local
        /// </summary>
        [Style("MsbTypeBackupIcon")]
        Local,
        /// <summary>
        /// This represents MSB Type Undefined
        /// </summary>
        [Style("MsbTypeMsbIcon")]
        Undefined,
        /// <summary>
        /// This represents MSB Type Display
        /// </summary>
        [Style("MsbTypeMsbIcon")]
        Display,
    }
}
