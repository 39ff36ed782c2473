using Welvalia.MCom.MComSculi.Impl.Utility;
using Welvalia.MCom.Security;
using Welvalia.MCom.Utils;
using System;
using System.IO.Ports;
using System.Linq;
using System.Runtime.InteropServices;

namespace Welvalia.MCom.MComSculi.Connection
{
    /// <summary>
    /// SCULI Certificate Information Interface
    /// </summary>
    [Guid("BC1770C5-6D9F-4207-9EA5-E64C3FE3DB50")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IMComSculiCertificate
    {
        /// <summary>
        /// Subject
        /// </summary>
        String Subject { get; }

        /// <summary>
        /// Thumb
        /// </summary>
        String Thumb { get; }

        /// <summary>
        /// Token name
        /// </summary>
        String TokenName { get; }

        /// <summary>
        /// Token type
        /// </summary>
        String TokenType { get; }

        /// <summary>
        /// Token serial number
        /// </summary>
        String TokenSerialNumber { get; }

        /// <summary>
        /// Token serialized id
        /// </summary>
        String TokenSerializedId { get; }

        /// <summary>
        /// Informs when the certificate is valid from
        /// </summary>
        String DateFrom { get; }

        /// <summary>
        /// Informs when the certificate is valid to
        /// </summary>
        String DateTo { get; }

        /// <summary>
        /// Issuer
        /// </summary>
        String Issuer { get; }

        /// <summary>
        /// If the certificate is active
        /// </summary>
        bool IsActiveCertificate { get; }
    }
}
