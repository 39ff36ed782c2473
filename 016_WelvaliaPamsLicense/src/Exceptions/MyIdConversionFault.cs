/*
 * Data contract holding serializable details text and an exception type name for a conversion
 * failure.
 */
using System.Runtime.Serialization;

namespace Welvalia.Pams.License.Exceptions
{
    [DataContract]
    public class MyIdConversionFault
    {
        [DataMember]
        public string Details { get; set; }

        [DataMember]
        public string ExceptionType { get; set; }
    }
}
