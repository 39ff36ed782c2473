/*
 * Data contract whose two string members, the details and the exception type name, are serialized
 * to describe a user-not-found failure.
 */
using Welvalia.Contracts.Attribute;

namespace Welvalia.Pams.License.Exceptions
{
    [System.Runtime.Serialization.DataContract]
    public class UserNotFoundFault
    {
        [System.Runtime.Serialization.DataMember]
        public string Details { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string ExceptionType { get; set; }
    }
}
