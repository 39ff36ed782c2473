/*
 * Data contract carrying serializable details text and an exception type name for a service
 * argument failure.
 */
using System.Runtime.Serialization;

namespace Welvalia.Pams.License.Exceptions
{
    [DataContract]
    public class ServiceArgumentFault
    {
        [DataMember]
        public string Details { get; set; }

        [DataMember]
        public string ExceptionType { get; set; }
    }
}
