/*
 * Writes and reads objects as XML over a wrapped stream; Serialize takes an optional namespace,
 * and LegacySerialize takes none.
 */
using SystemInterface.IO;

namespace Welvalia.Pams.License.Services.Contracts
{
  public interface IXmlSerializationService
  {
    void Serialize<T>(IStream streamWrap, T licenseFile, string serializerNamespace = null);
    T Deserialize<T>(IStream stream);
    void LegacySerialize<T>(IStream streamWrap, T licenseFile);
  }
}
