namespace Welvalia.Pams.License
{
    // Mono's WCF serializes ILicenseService with the DataContractSerializer, which reads the known identities here.
    [System.Serializable]
    [System.Runtime.Serialization.KnownType(typeof(LiuipIdentity))]
    [System.Runtime.Serialization.KnownType(typeof(CertificateIdentity))]
    public class IdentityBase
    {
    }
}
