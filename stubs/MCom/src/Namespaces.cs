// Stand-in for the MCom core library: namespaces that 014 names only in using lines. The real
// library fills them; nothing 014 calls lives there, so each holds only an internal marker.
namespace Welvalia.MCom.Internal.Wrapper { internal static class NamespaceMarker { } }
namespace Welvalia.MCom.SpsMonitoring.Connection { internal static class NamespaceMarker { } }
namespace Welvalia.MCom.SpsMonitoring.Connection.ConnectionInfo { internal static class NamespaceMarker { } }
namespace Welvalia.MCom.SpsMonitoring.Lidat { internal static class NamespaceMarker { } }
namespace Welvalia.MCom.SpsMonitoring.Lidat.OpenId { internal static class NamespaceMarker { } }
namespace Welvalia.MCom.SpsMonitoring.Security { internal static class NamespaceMarker { } }
namespace Welvalia.MCom.CommunicationLayer.Data { internal static class NamespaceMarker { } }
namespace Welvalia.MCom.Utils { internal static class NamespaceMarker { } }
namespace Welvalia.MCom.Security { internal static class NamespaceMarker { } }
