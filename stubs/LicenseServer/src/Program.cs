// Stand-in for the licence server behind the WCF endpoint Pams_Internet_WebService (contract ILicenseService).
// It hands out no licence file: every request is answered with the NoRightsGrantedFault the contract declares.
namespace LicenseServer
{
    using System;
    using System.Configuration;
    using System.ServiceModel;
    using System.Threading;
    using Welvalia.Pams.License;
    using Welvalia.Pams.License.Exceptions;
    using Welvalia.Pams.License.Services;
    using Welvalia.Pams.License.Services.Contracts;

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class RefusingLicenseService : ILicenseService
    {
        public LicenseFileServiceResponse GetLicenseFile(IdentityBase licenseOwner, IdentityBase application)
        {
            Console.WriteLine("GetLicenseFile({0}, {1}): refused", licenseOwner?.GetType().Name, (application as LiuipIdentity)?.Value);
            throw new FaultException<NoRightsGrantedFault>(
                new NoRightsGrantedFault { Details = "The licence server stand-in grants no rights.", ExceptionType = nameof(NoRightsGrantedException) },
                new FaultReason("No rights granted."));
        }
    }

    public static class Program
    {
        /// <summary>
        /// Listens on the address of the LicenseServiceAddress setting until killed.
        /// </summary>
        public static void Main()
        {
            var address = ConfigurationManager.AppSettings["LicenseServiceAddress"];
            using (var host = new ServiceHost(new RefusingLicenseService(), new Uri(address)))
            {
                host.AddServiceEndpoint(typeof(ILicenseService), new BasicHttpBinding(), string.Empty);
                host.Open();
                Console.WriteLine("Licence server stand-in listening on {0}", address);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
