using System;
using System.Runtime.InteropServices;
using Welvalia.MCom.SpsMonitoring.Connection;

namespace Welvalia.MCom.MComSculi.Connection
{
    /// <summary>
    /// Provides the SCULI error interface.
    /// </summary>
    [Guid("545A7676-10F3-4339-9A72-D1AE8D285BB5")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IMComSculiRunTimeError
    {
        /// <summary>
        /// Retrieve the technical message of the error
        /// </summary>
        /// <returns>The technical error message.</returns>
        String Message();

        /// <summary>
        /// Retrieve the group of the error
        /// </summary>
        /// <returns>The group of the error.</returns>
        String Group();

        /// <summary>
        /// Retrieve the subgroup of the error
        /// </summary>
        /// <returns>The subgroup of the error.</returns>
        String Subgroup();

        /// <summary>
        /// Retrieve the error code
        /// </summary>
        /// <returns>The error code.</returns>
        uint Code();
    }
}
