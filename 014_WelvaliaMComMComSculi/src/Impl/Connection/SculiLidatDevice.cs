/*
 * Plain COM-visible property bag for one device entry, holding machine, type, serial and
 * identifier strings plus a flag for whether it is a machine device, with no logic of its own.
 */
using System.Runtime.InteropServices;
using Welvalia.MCom.MComSculi.Connection;

namespace Welvalia.MCom.MComSculi.Impl.Connection
{
  [Guid("F9D78C9F-57E4-437C-8511-003D90D1116D")]
  [ClassInterface(ClassInterfaceType.None)]
  [ComVisible(true)]
  public class SculiLidatDevice : ISculiLidatDevice
  {
    public bool IsMachineDevice { get; set; }

    public string MachineType { get; set; }

    public string Manufactorer { get; set; }

    public string MachineSize { get; set; }

    public string SalesType { get; set; }

    public string SpecificType { get; set; }

    public string Serial { get; set; }

    public string LiuidV2 { get; set; }

    public string Identifier { get; set; }
  }
}
