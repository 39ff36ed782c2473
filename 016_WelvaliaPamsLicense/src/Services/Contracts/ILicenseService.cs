/*
 * Exposes a WCF operation that returns a license file response for a license owner and an
 * application, both sent as IdentityBase, using XmlSerializer formatting instead of DataContract.
 */
using System.ServiceModel;

using Welvalia.Pams.License.Exceptions;
using Welvalia.Pams.License.XmlDigSig;

namespace Welvalia.Pams.License.Services.Contracts
{
  [ServiceContract(Namespace = GlobalConstants.LicenseServiceNamespace)]
  [XmlSerializerFormat]
  public interface ILicenseService
  {
    /// <summary>
    /// The known types let the serializer handle the derived identity types and X509DataType, and
    /// each FaultContract declares a typed fault that clients can catch.
    /// </summary>
    [OperationContract]
    [ServiceKnownType(typeof(CertificateIdentity))]
    [ServiceKnownType(typeof(LiuipIdentity))]
    [ServiceKnownType(typeof(X509DataType))]
    [FaultContract(typeof(MyIdConversionFault))]
    [FaultContract(typeof(NoRightsGrantedFault))]
    [FaultContract(typeof(ApplicationNotFoundFault))]
    [FaultContract(typeof(UserNotFoundFault))]
    [FaultContract(typeof(ServiceArgumentFault))]
    [FaultContract(typeof(ServiceArgumentException))]
    LicenseFileServiceResponse GetLicenseFile(IdentityBase licenseOwner, IdentityBase application);
  }
}
