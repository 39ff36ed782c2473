/*
 * Read-write COM settings for a VPN connection: proxy use, either explicit or automatic, with its
 * address and port, and a token identified by serialized id, type, serial number and provider.
 */
using System.Runtime.InteropServices;

namespace Welvalia.MCom.MComSculi.Connection
{
    /// <summary>
    /// SCULI Vpn configuration information interface.
    /// </summary>
    [Guid("72F60139-193B-499F-8E0B-D73AF80D638D")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface ISculiVpnConfiguration
    {
        bool UseProxy { get; set; }

        bool UseAutoProxy { get; set; }

        string ProxyIp { get; set; }

        /// <summary>
        /// The port is held as a string, not an integer.
        /// </summary>
        string ProxyPort { get; set; }

        string SerializedId { get; set; }

        string TokenType { get; set; }

        string SerialNumber { get; set; }

        string Provider { get; set; }
    }
}
