/*
 * Stores a valid license file in a fixed folder under the user's application data, writing one
 * copy for each certificate identity of the file's owner. Each copy is named after that
 * certificate's serial number. The constructor fixes the folder and makes sure it exists before
 * any save. SaveLicenseFileForMcom then serializes the whole license file as XML into each target
 * file, or alerts the user through the notification service when the data is invalid.
 */
using System;
using System.IO;
using Welvalia.Contracts.UserInterface;
using Welvalia.Pams.License.Services.Contracts;
using Welvalia.Pams.License.Client.Exceptions;
using Welvalia.Pams.License.Client.Properties;
using Welvalia.Pams.License.Client.Services.Contracts;
using SystemInterface.IO;
using SystemInterface.Security.Certificate;
using Environment = System.Environment;

namespace Welvalia.Pams.License.Client.Services
{
    public class LicenseFileStorageForMcomService : ILicenseFileStorageForMcomService
    {
        private readonly IX509CertificateFactory certificateFactory;
        private readonly IFile                   fileWrap;
        private readonly IPath                   pathWrap;
        private readonly String                  storagePath;
        private readonly IUserNotificationService userNotificationService;
        private readonly IXmlSerializationService xmlSerializerService;

        public LicenseFileStorageForMcomService(IX509CertificateFactory         certificateFactory,
                                                IUserNotificationService        userNotificationService,
                                                IPath                           pathWrap,
                                                IFile                           fileWrap,
                                                IXmlSerializationService        xmlSerializerService,
                                                IForceDirectoryPresenceService  forceDirectoryPresenceService)
        {
            // The folder is built directly with System.IO.Path and Environment rather than the
            // injected path wrapper. It is created immediately, so later saves can open files
            // inside it.
            this.storagePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                                            @"PME1");
            forceDirectoryPresenceService.CreateNonExistingDirectory(storagePath);

            this.certificateFactory         = certificateFactory;
            this.userNotificationService    = userNotificationService;
            this.pathWrap                   = pathWrap;
            this.fileWrap                   = fileWrap;
            this.xmlSerializerService       = xmlSerializerService;
        }

        public void SaveLicenseFileForMcom(ILicenseFile fileToImport)
        {
            if (fileToImport.IsDataValid())
            {
                // Identities that are not CertificateIdentity are skipped. If the owner has none,
                // nothing is written and no error is reported.
                foreach (var fi in fileToImport.FileOwner.Identities)
                {
                    CertificateIdentity ci = fi as CertificateIdentity;
                    if (ci != null)
                    {
                        // The name is "<serial>.xml", where the serial comes from the certificate
                        // built for this identity. This call sits outside the try block, so its
                        // failures propagate unwrapped.
                        string fileName = string.Format("{0}.xml", certificateFactory.Create(ci.LicenseCarrierCertificate, null).GetSerialNumberString());
                        try
                        {
                            string savePath = pathWrap.Combine(storagePath, fileName);
                            // FileMode.Create overwrites any existing file, so identities sharing
                            // a serial number leave a single file holding the latest write.
                            using (var outFileStream = fileWrap.Open(savePath, FileMode.Create))
                            {
                                xmlSerializerService.Serialize(outFileStream, fileToImport, LicenseFile.LicenseServiceNamespace);
                            }
                        }
                        catch (Exception e)
                        {
                            // Failures while opening or serializing surface as
                            // SavingMcomLicenseFileException, with the original as the inner
                            // exception. Files already written for earlier identities are left in
                            // place.
                            throw new SavingMcomLicenseFileException("Error while saving license file.", e);
                        }
                    }
                }
            }
            else
            {
                userNotificationService.PromptUserAboutError(Translations.InvalidLicenseMessage, NotificationButton.OK);
            }
        }
    }
}
