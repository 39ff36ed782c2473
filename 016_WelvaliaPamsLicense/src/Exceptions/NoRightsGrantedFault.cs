/*
 * Data contract pairing serializable details text with an exception type name for the no-rights
 * case.
 */
using System.Runtime.Serialization;

namespace Welvalia.Pams.License.Exceptions
{
    [DataContract]
    public class NoRightsGrantedFault
    {
        [DataMember]
        public string Details { get; set; }

        [DataMember]
        public string ExceptionType { get; set; }
    }
}
