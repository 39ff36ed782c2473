using System;
using System.Runtime.InteropServices;
using Welvalia.MCom.MComSculi.Connection;

namespace Welvalia.MCom.MComSculi.Impl.Connection
{
    /// <summary>
    ///     Container of vpn configuration data to be sent to the Frontend.
    /// </summary>
    [ComVisible(true)]
    [Guid("C54A1516-D143-4E08-B899-4F292459BC34")]
    [ClassInterface(ClassInterfaceType.None)]
    public class SculiVpnConfiguration : ISculiVpnConfiguration
    {
        /// <summary>
        /// No property validates or converts its value; each setter stores what the front end
        /// passes, including null.
        /// </summary>
        private bool m_useProxy;
        private bool m_useAutoProxy;
        private string m_proxyIp;
        private string m_proxyPort;
        /// <summary>
        /// Backs SerializedId; the field spelling differs from the property, so search by property
        /// name when tracing uses.
        /// </summary>
        private string m_seirializedId;
        private string m_tokenType;
        private string m_serialNumber;
        private string m_provider;

        /// <summary>
        /// True when the Onboard control uses a HTTP-Proxy.
        /// </summary>
        public bool UseProxy
        {
            get { return m_useProxy; }
            set { m_useProxy = value; }
        }

        /// <summary>
        /// True when the Onboard control arranges a HTTP-Proxy automatically.
        /// </summary>
        public bool UseAutoProxy
        {
            get { return m_useAutoProxy; }
            set { m_useAutoProxy = value; }
        }

        /// <summary>
        /// The IP of the HTTP-Proxy.
        /// </summary>
        public string ProxyIp
        {
            get { return m_proxyIp; }
            set { m_proxyIp = value; }
        }

        /// <summary>
        /// The port of the HTTP-Proxy.
        /// </summary>
        public string ProxyPort
        {
            // Kept as a string rather than a number, so a port is passed through unparsed and an
            // invalid value is not rejected here.
            get { return m_proxyPort; }
            set { m_proxyPort = value; }
        }

        /// <summary>
        /// A serialized identification token which expires within this or next month.
        /// </summary>
        public string SerializedId
        {
            get { return m_seirializedId; }
            set { m_seirializedId = value; }
        }

        /// <summary>
        /// The token type (used USB TOKEN, CSM TOKEN, OTHER TOKEN). Default/empty = OTHER TOKEN.
        /// </summary>
        public string TokenType
        {
            // An empty or null value is to be read as the default token kind by whoever consumes
            // this object.
            get { return m_tokenType; }
            set { m_tokenType = value; }
        }

        /// <summary>
        /// The serial number of this SCULi controller.
        /// </summary>
        public string SerialNumber
        {
            get { return m_serialNumber; }
            set { m_serialNumber = value; }
        }

        /// <summary>
        /// The provider identification part.
        /// </summary>
        public string Provider
        {
            get { return m_provider; }
            set { m_provider = value; }
        }
    }
}
