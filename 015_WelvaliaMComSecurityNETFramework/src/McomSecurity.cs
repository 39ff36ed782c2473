using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Welvalia.MCom.Connection;
using Welvalia.MCom.Internal;
using Microsoft.Win32;
using MComError = Welvalia.MCom.MComError;
using MComException = Welvalia.MCom.MComException;
using MComRuntimeError = Welvalia.MCom.MComRuntimeError;

namespace Welvalia.MCom.Security.NETFramework
{
  /// <summary>
  /// Holds the last certificate found and the last user certificate built, so results depend on
  /// which methods ran earlier on the same instance.
  /// </summary>
  public class McomSecurity
  {
    private IUserCertificate _currentUserCertificate;
    /// <summary>
    /// Set by every read path; the licence file lookup needs it, so a certificate must be read
    /// before that lookup.
    /// </summary>
    private X509Certificate2 _certificate;
    private  MComException _error;

    /// <summary>
    /// one definition for all interface versions
    /// </summary>
    /// <returns>IUserCertificate implementation or a certificate itself</returns>
    public object ReadCurrentUserCertificateFromToken()
    {
      return ReadCurrentUserCertificateFromHardwareToken();
    }

    /// <summary>
    /// Obsolete can be removed
    /// </summary>
    /// <param name="certificateSerialNumber">certificate serial number</param>
    /// <returns>IUserCertificate</returns>
    public IUserCertificate GetUserCertificateFromSerialNumber(string certificateSerialNumber)
    {
      return new BasicUserCertificate(ReadCertificateFromCertStore(certificateSerialNumber), false);
    }

    /// <summary>
    /// Create user certificate from file
    /// </summary>
    /// <param name="filePathToCertificate">Full file path to certificate file</param>
    /// <param name="password">File password</param>
    /// <returns>IUserCertificate Object</returns>
    public IUserCertificate GetUserCertificateFromFilePath(string filePathToCertificate, string password)
    {
      return new BasicUserCertificate(ReadCertificateFromFile(filePathToCertificate, password));
    }

    /// <summary>
    /// Creates user certificate from certificate which is readen from hardware token.
    /// </summary>
    /// <param name="password">Certificate password</param>
    /// <returns>IUserCertificate instance</returns>
    public IUserCertificate GetCurrentUserCertificateFromSmartCard(string password)
    {
      try
      {
        // Any failure, including a wrong PIN, is wrapped in error 553648423, so callers cannot
        // tell a bad PIN from a missing card by exception type.
        return new BasicUserCertificate(ReadCurrentUserCertificateFromHardwareToken(), password);

      }
      catch (Exception e)
      {
        _error =  new MComException(new MComRuntimeError(
          new MComError("tools", "communication", 553648423,
            "Unknown error while accessing certificate on user SmartCard.", "", ""), e));
        Logger.GetInstance().Error(this, _error.ToString());
        throw _error;
      }
    }

    /// <summary>
    /// Creates user certificate from certificate which is readen from hardware token.
    /// </summary>
    /// <returns>IUserCertificate instance</returns>
    public IUserCertificate GetCurrentUserCertificateFromSmartCard()
    {
      try
      {
        return new BasicUserCertificate(ReadCurrentUserCertificateFromHardwareToken(), false);

      }
      catch (Exception e)
      {
        _error = new MComException(new MComRuntimeError(
          new MComError("tools", "communication", 553648423,
            "Unknown error while accessing certificate on user SmartCard.", "", ""), e));
        Logger.GetInstance().Error(this, _error.ToString());
        throw _error;
      }
    }

    /// <summary>
    /// Creates user certificate from certificate which is readen from hardware token.
    /// </summary>
    /// <param name="password">Certificate password</param>
    /// <returns>IUserCertificate instance</returns>
    public IUserCertificate GetCurrentUserCertificateFromStore(string password)
    {
      return new BasicUserCertificate(ReadCurrentUserCertificateFromHardwareToken(), password);
    }

    /// <summary>
    /// You need to stora a users password or entered by the ui form first in registry on your local machine under key SOFTWARE/MCOM 
    /// </summary>
    public IUserCertificate GetCurrentUserCertificateFromSmartCardWithStoredPassword()
    {
      //singleton to avoid muliple asks for PIN
      if (_currentUserCertificate != null)
        return _currentUserCertificate;

      // The card is read before the stored PIN, so a missing card fails first with the card error,
      // not the password error.
      object certificate = ReadCurrentUserCertificateFromHardwareToken();

      string pw;
      try
      {
        pw = GetUserPassword();
        // GetUserPassword returns an empty string, not null, when values are missing, so an empty
        // PIN passes this check.
        if (pw == null)
          throw new Exception("User password must not be null");
      }
      catch (Exception e)
      {
        Logger.GetInstance().Error(this, "Cannot read user password from system");
        throw new Exception("Cannot read user password from system=" + e.Message);
      }
      
      return new BasicUserCertificate(certificate, pw);
        
    }

    public IUserCertificate GetCurrentUserCertificateFromSmartCardPassworRequest()
    {
      try
      {
        X509Certificate2 certificate = (X509Certificate2)ReadCurrentUserCertificateFromHardwareToken();
        // This is the only getter that fills the cache used by the stored password method; the
        // others leave it unchanged.
        _currentUserCertificate = new BasicUserCertificate(certificate);
        return _currentUserCertificate;
         
      }
      catch (Exception e)
      {

        _error = new MComException(new MComRuntimeError(new MComError("tools", "communication", 553648423,
            "Unknown error while accessing certificate on user SmartCard.", "", ""), e));
        Logger.GetInstance().Error(this, _error.ToString());

        throw _error;
      }
    }

   
    /// <summary>
    /// Obsolete can be removed
    /// </summary>
    public List<object> ReadCurrentUserCertificatesFromCertificateStore()
    {
      X509Store certStore = null;
      try
      {
        certStore = new X509Store(StoreName.My, StoreLocation.CurrentUser);
        certStore.Open(OpenFlags.OpenExistingOnly);
        List<object> list = new List<object>();
        X509Certificate2Enumerator enumerator = certStore.Certificates.GetEnumerator();
        while (enumerator.MoveNext())
        {
          X509Certificate2 current = enumerator.Current;
          if (current.IssuerName.Name != null)
          {
            // Issuer is matched by substring, so any issuer name containing either text is
            // accepted.
            if (current.IssuerName.Name.Contains("WelvaliaPMECA01") || current.IssuerName.Name.Contains("WelvaliaPMECA02"))
            {
              Logger.GetInstance().Info(this, "Found a valid WelvaliaPMECA02 certificate in certificate store, Serialnumber=" + current.SerialNumber);
              list.Add(current);
            }
          }
        }
        return list;
      }
      finally
      {
        certStore?.Close();
      }
    }
    /// <summary>
    /// Gets all available certificates from smartcard token.
    /// </summary>
    public List<X509Certificate2> GetListOfCertificatesFromToken()
    {
      List<X509Certificate2> toreturn = new List<X509Certificate2>();
      var cert = new BaseSmartCardCryptoProvider();
      foreach (var certificate in cert.GetCertificates())
      {
        
        if (certificate.IssuerName.Name != null)
        {
          //Standard ist WelvaliaPMECA01
          if (certificate.IssuerName.Name.Contains("WelvaliaPMECA01"))
          {
            Logger.GetInstance().Info(this, "Found a valid WelvaliaPMECA01 certificate in GetListOfCertificatesFromToken, Serialnumber=" + certificate.SerialNumber);
            toreturn.Add(certificate);
          }
         
          if (certificate.IssuerName.Name.Contains("WelvaliaPMECA02"))
          {
            Logger.GetInstance().Info(this, "Found a valid WelvaliaPMECA02 certificate in GetListOfCertificatesFromToken, Serialnumber=" + certificate.SerialNumber);
            toreturn.Add(certificate);
          }
            
        }
      }

      // When no issuer certificate backed by a card container is found, all matching store
      // certificates are returned without a private key check.
      if (toreturn.Count == 0)
        toreturn = GetAllWelvaliaCertificates();

      return toreturn;
    }

    /// <summary>
    /// Create user certificate from the first certificate that it find in the smart card stream. This should 
    /// probably change. In addition, this could be an smart card or store certificate. Where the store certificate 
    /// was from an smart card the smartcard readers key container setting has to match the certificates key container.<br/>
    /// </summary>
    /// <returns>An instance of IUserCertificate.</returns>
    public IUserCertificate Initialize(string password=null)
    {
      object certificate = ReadCurrentUserCertificateFromHardwareToken();
      // With a password the card PIN is checked while building; without one the PIN is requested
      // later.
      if (password != null)
      {
        return new BasicUserCertificate(certificate, password);
      }

      return new BasicUserCertificate(certificate);
      
      
    }

    /// <summary>
    /// Service used by javascript in MCom_PME2 when the browser first opens and the security model calls the storeUserPw methods. 
    /// The service is used to validate users entered passwords while reconnecting tokens / smart cards before storing the password.<br/>
    /// 
    /// ####################################################################################################################
    /// It is important that the migration service connects the Token before the validation and closes them afterwards.
    /// The disconnection has to be done after the apdu with pin request is finished otherwise the app freezes!
    /// 
    /// </summary>
    /// <param name="pwd">The password given by the user.</param>
    /// <returns>true if a valid user password was entered.</returns>
    public bool ValidatePassword(string pwd)
    {
      try
      {

        // Success both confirms the PIN and replaces the cached user certificate, even if the
        // cache already held one.
        _currentUserCertificate = new BasicUserCertificate(ReadCurrentUserCertificateFromHardwareToken(), pwd);
        return true;
      }
      catch (CryptographicException e)
      {

        Logger.GetInstance().Error(this, "Error while validating password against user certificate=" + e.Message);
        return false; //  "Password was not valid.";
      }
      catch (Exception e)
      {
        Logger.GetInstance().Error(this, "Unknown error while validating password against user certificate=" + e.Message);
        return false; //  "Password was not valid.";
      }
    }

    /// <summary>
    /// Service used by javascript in MCom_PME2 when the browser first opens and the security model calls the storeUserPw methods. 
    /// The service checks for previously connected tokens / smart cards and checks whether the source password is a valid password for 
    /// the certificate.<br/>
    /// 
    /// ####################################################################################################################
    /// It is important that the migration service connects the Token before the validation and closes them afterwards.
    /// The disconnection has to be done after the apdu with pin request is finished otherwise the app freezes!
    /// </summary>
    /// <returns>true if a valid password is stored for the user certificate</returns>
    public bool HasValidCertificatePassword()
    {
      string pw;
      try
      {
        pw = GetUserPassword();
        // Empty means no stored values; a missing registry key throws and is also reported as
        // false.
        if (pw.Equals(""))
        {
          return false;
        }
      }
      catch (Exception e)
      {
        Logger.GetInstance().Error(this, "Error while validating stored password=" + e.Message);
        return false;
      }

      try
      {
        // Only CryptographicException is caught here; other failures, such as the card watchdog
        // timeout, reach the caller.
        _currentUserCertificate = new BasicUserCertificate(ReadCurrentUserCertificateFromHardwareToken(), pw);
        return true;
      }
      catch (CryptographicException e)
      {

        Logger.GetInstance().Error(this, "Error while validating stored password against user certificate=" + e.Message);
        return false; //  "Password was not valid.";
      }
    }

    /// <summary>
    /// Obsolete can be removed
    /// </summary>
    public bool HasValidCertificatePassword(out IUserCertificate certificate)
    {
      certificate = null;
      string password;
      try
      {
        password = GetUserPassword();
        if (password.Equals(""))
        {
          return false;
        }
      }
      catch (Exception e)
      {
        Logger.GetInstance().Error(this, "Error while validating stored password=" + e.Message);
        return false;
      }

      try
      {
        _currentUserCertificate = new BasicUserCertificate(ReadCurrentUserCertificateFromHardwareToken(), password);
        certificate = _currentUserCertificate;
        return true;
      }
      catch (CryptographicException e)
      {
        Logger.GetInstance().Error(this, "Error while validating stored password against user certificate=" + e.Message);
        return false;
      }
    }

    /// <summary>
    /// Service used by javascript in MCom_PME2 when the browser first opens and the security model calls the storeUserPw methods. After the valid password has been typed and tested it is stored in the users Windows registry.
    /// </summary>
    public bool StorePassword(string pw)
    {
      // Empty is rejected because EncryptData returns null for zero-length input, which SetValue
      // would not accept as stored data.
      if (string.IsNullOrEmpty(pw))
      {
        Logger.GetInstance().Error(this, "Error while storing password. Password must not be null or empty.");
        return false;
      }

      try
      {
        // The PIN is checked against the card before storing it, so only a PIN that opens the key
        // is saved; the object is closed at once.
        new BasicUserCertificate(ReadCurrentUserCertificateFromHardwareToken(), pw).Close();
      }
      catch (CryptographicException e)
      {
        Logger.GetInstance().Error(this, "Error while storing password=" + e.Message);
        return false; 
      }

      // 32 random bytes become a 44-character Base64 string; its UTF-8 bytes, not the raw bytes,
      // are the DPAPI entropy.
      string salt = CreateSalt(32);
      string encryptedPw = EncryptData(Encoding.UTF8.GetBytes(pw), Encoding.UTF8.GetBytes(salt));
      // DPAPI with CurrentUser scope means only the same Windows user can decrypt; the salt is
      // stored next to it and is needed for decryption.
      RegistryKey key = Registry.CurrentUser.CreateSubKey("SOFTWARE\\MCOM");
      if (key != null)
      {
        try
        {
          // Ciphertext and salt are written as a pair; losing either one makes GetUserPassword
          // return an empty string.
          key.SetValue("user1", encryptedPw);
          key.SetValue("user2", salt);
        }
        finally
        {
          key.Close();
        }
      }
      else
      {
        Logger.GetInstance().Error(this, "Could not store user password");
        return false;
      }
      return true;
    }

    private string GetUserPassword()
    {
      string data;
      string salt;
      RegistryKey key = Registry.CurrentUser.OpenSubKey("SOFTWARE\\MCOM");
      if (key != null)
      {
        try
        {
          data = (string)key.GetValue("user1");
          salt = (string)key.GetValue("user2");
        }
        finally
        {
          key.Close();
        }
      }
      else
        throw new Exception("Could not read user password");

      // A missing value yields an empty string, not an exception; a wrong salt or another user
      // makes Unprotect throw.
      if (salt != null && data != null)
      {
        byte[] pw = DecryptData(data, Encoding.UTF8.GetBytes(salt));
        return Encoding.UTF8.GetString(pw);
      }
      return "";
    }

    private static string CreateSalt(int size)
    {
      RNGCryptoServiceProvider rngCsp = new RNGCryptoServiceProvider();
      byte[] buff = new byte[size];
      rngCsp.GetBytes(buff);
      return Convert.ToBase64String(buff);
    }

    private static string EncryptData(byte[] data, byte[] salt)
    {
      if (data == null)
        return null;
      if (data.Length < 1)
        return null;

      // Works on a copy so the plaintext copy can be wiped after protecting; the caller's array is
      // left as it was.
      byte[] plainText = new byte[data.Length];
      try
      {
        Buffer.BlockCopy(data, 0, plainText, 0, data.Length);
        return Convert.ToBase64String(ProtectedData.Protect(plainText, salt, DataProtectionScope.CurrentUser));
      }
      finally
      {
        Array.Clear(plainText, 0, plainText.Length);
      }
    }
    
    private static byte[] DecryptData(string data, byte[] salt)
    {
      // Unreachable from GetUserPassword with empty data only if a value was stored empty; then
      // null is passed to GetString and throws.
      if (string.IsNullOrEmpty(data))
        return null;

      byte[] cypherText = Convert.FromBase64String(data);
      try
      {
        return ProtectedData.Unprotect(cypherText, salt, DataProtectionScope.CurrentUser);
      }
      finally
      {
        Array.Clear(cypherText, 0, cypherText.Length);
      }
    }

    

    private object ReadCurrentUserCertificateFromHardwareToken()
    {
      var cert = new BaseSmartCardCryptoProvider();
      List<X509Certificate2> list = cert.GetCertificates().ToList();
      try
      {
        Logger.GetInstance().Info(this, "Found " + list.Count().ToString() + " certificates on card:");
        foreach (var toprint in list)
        {
          Logger.GetInstance().Info(this, toprint.SerialNumber);
        }
      }
      catch (Exception e)
      {

        Console.WriteLine(e);
        throw;
      }
     
      // The first certificate from either issuer is returned, in the order the card containers
      // were enumerated.
      foreach (X509Certificate2 certificate in list.Where(certificate =>
      {
        if (certificate.IssuerName.Name != null)
          return certificate.IssuerName.Name.Contains("WelvaliaPMECA01") || certificate.IssuerName.Name.Contains("WelvaliaPMECA02");

        return false;
      }))
      {

        // Logged for both issuers, though the text names only one.
        Logger.GetInstance().Info(this, "Found a valid WelvaliaPMECA02 certificate");
        _certificate = certificate;
        
        return certificate;
      }
      
      //CANNOT GET ANY CERTIFICATE
        throw new CryptographicException("Could not read certificates from smartcard");
    }

    private X509Certificate2 ReadCertificateFromCertStore(string certificateSerialNumber)
    {
      X509Store certStore = null;
      try
      {
        certStore = new X509Store(StoreName.My, StoreLocation.CurrentUser);
        certStore.Open(OpenFlags.OpenExistingOnly);
        X509Certificate2Enumerator enumerator = certStore.Certificates.GetEnumerator();
        while (enumerator.MoveNext())
        {
          X509Certificate2 current = enumerator.Current;
         
          // Comparison ignores case; a null serial argument never matches, so the method returns
          // null.
          if (current.SerialNumber != null && current.SerialNumber.ToUpper().Equals(certificateSerialNumber?.ToUpper()))
          {
            _certificate = current;
            
            return current;
          }
          
        }
        // Null here is passed on to BasicUserCertificate by the serial-number method.
        return null;
      }
      finally
      {
        certStore?.Close();
      }
    }

    private X509Certificate2 ReadCertificateFromFile(string userCertificateFilePath, string password)
    {
      // FileMode.Open throws if the file is missing; the stream is closed in finally even if
      // parsing fails.
      FileStream stream = new FileStream(userCertificateFilePath, FileMode.Open);
      try
      {
        byte[] rawData = new byte[stream.Length];
        // Reads once into a buffer of the full length; a short read would leave trailing zero
        // bytes.
        stream.Read(rawData, 0, rawData.Length);

        // UserKeySet without PersistKeySet keeps the imported private key in the user key store
        // only for the lifetime of the certificate object.
        X509Certificate2 x509Certificate2 = new X509Certificate2(rawData, password, X509KeyStorageFlags.UserKeySet);
        _certificate = x509Certificate2;
        Logger.GetInstance().Info(this, "User certificate from file:"+x509Certificate2.Issuer);
        return x509Certificate2;
      }
      finally
      {
        stream.Close();
      }
    }

    /// <summary>
    /// Obsolete can be removed
    /// </summary>
    private List<X509Certificate2> GetAllWelvaliaCertificates()
    {
      List<X509Certificate2> toreturn = new List<X509Certificate2>();
      X509Store certStore = null;
      try
      {
        certStore = new X509Store(StoreName.My, StoreLocation.CurrentUser);
        certStore.Open(OpenFlags.OpenExistingOnly);
        X509Certificate2Enumerator enumerator = certStore.Certificates.GetEnumerator();
        while (enumerator.MoveNext())
        {
          X509Certificate2 current = enumerator.Current;
          if (current.IssuerName.Name != null)
          {
            if (current.IssuerName.Name.Contains("WelvaliaPMECA01") || current.IssuerName.Name.Contains("WelvaliaPMECA02"))
            {
              Logger.GetInstance().Info(this, "Found a valid WelvaliaPMECA01/2 certificate in certificate store, Serialnumber=" + current.SerialNumber);
              toreturn.Add(current);
            }
          }
        }
      }
      finally
      {
        certStore?.Close();
      }
      return toreturn;
    }
    public string GetLicenseFilePath()
    {
      try
      {
        // Throws if no certificate has been read on this instance; that is wrapped as the licence
        // file error below.
        string userFolderName = _certificate.SerialNumber;
        string productPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        productPath = Path.Combine(productPath, "PME1");

        if (Directory.Exists(productPath))
        {
          string[] allAvailableUserFolders =
            Directory.GetFiles(productPath);
          foreach (string userFolder in allAvailableUserFolders)
          {
            // The licence file name must be the certificate serial number plus .xml, compared with
            // case.
            if (Path.GetFileName(userFolder).Equals(userFolderName + ".xml"))
            {
              Logger.GetInstance().Info(this, "Found a license file under " + userFolder);
              return userFolder;
            }
              
          }
        }
        Logger.GetInstance().Error(this, "Could not find license file in user folder for certificate serial number=" + userFolderName);
        throw new Exception("Could not find license file in user folder for certificate serial number=" + userFolderName);
      }
      catch (Exception e)
      {
        // Every failure here, including the not-found case, surfaces as error 553648424 with the
        // cause attached.
        throw new MComException(new MComRuntimeError(new MComError("tools", "communication", 553648424,
          "Could not locate license file in current user folder.", "", ""), e));

      }
    }


    public IUserCertificate CreateUserCertificate(X509Certificate2 certificate, string password)
    {
      // The given certificate becomes the one used for the licence file lookup.
      _certificate = certificate;
      if (password != null)
      {
        return new BasicUserCertificate(certificate, password);
      }

      return new BasicUserCertificate(certificate, false);

    }
  }


}
