using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using ElapsedEventArgs = System.Timers.ElapsedEventArgs;
using Logger = Welvalia.MCom.Internal.Logger;
using MComError = Welvalia.MCom.MComError;
using MComException = Welvalia.MCom.MComException;
using MComRuntimeError = Welvalia.MCom.MComRuntimeError;
using Timer = System.Timers.Timer;

namespace Welvalia.MCom.Security.NETFramework
{
  /// <summary>
  ///Represents a smartcard crypto service provider (CSP) that implements the RSA asymmetric algorithm.
  /// </summary>
  public class BaseSmartCardCryptoProvider
  {
    /// <summary>
    /// The provider name must match an installed CSP exactly; both the native enumeration and the
    /// per-container RSA provider open it by this name.
    /// </summary>
    private const string ProviderName = "Microsoft Base Smart Card Crypto Provider";
    /// <summary>
    /// Watchdog for the container enumeration; one instance field, so two overlapping calls on the
    /// same object would share and overwrite it.
    /// </summary>
    private Timer _timer;
    /// <summary>
    /// Completed by whichever finishes first, the enumeration or the watchdog, so completion uses
    /// TrySet where both can race.
    /// </summary>
    private TaskCompletionSource<IEnumerable<string>> _taskCompletionSource;
    /// <summary>
    /// Set by the watchdog to stop the retry loop; not volatile, and only read between attempts, so
    /// a blocked CryptAcquireContext is not interrupted.
    /// </summary>
    private bool _exit = false;


    /// <summary>
    /// Returns all certificates from the card.
    /// </summary>
    public IEnumerable<X509Certificate2> GetCertificates()
    {
      // A container whose key cannot be opened is skipped, so the list may be empty rather than
      // the call failing.
      List<X509Certificate2> returnCertList = new List<X509Certificate2>();
      X509Store certStore = null;
      try
      {
        certStore = new X509Store(StoreName.My, StoreLocation.CurrentUser);
        certStore.Open(OpenFlags.OpenExistingOnly);
        // Wait blocks until the enumeration succeeds, fails, or the 10 second watchdog fires; a
        // faulted task rethrows here as an AggregateException.
        var getKeyContainersTask = GetKeyContainers();
        getKeyContainersTask.Wait();
        if (!getKeyContainersTask.IsFaulted)
        {
          foreach (string container in getKeyContainersTask.Result)
          {
            string pubKeyXml;
            // Provider type 1 is PROV_RSA_FULL; UseExistingKey makes the provider fail rather than
            // create a new key when the container has none.
            CspParameters csp = new CspParameters(1, ProviderName, container) { Flags = CspProviderFlags.UseExistingKey };

            try
            {
              using (RSACryptoServiceProvider provider = new RSACryptoServiceProvider(csp))
              {
                pubKeyXml = provider.ToXmlString(false);
              }

              // Store certificates are matched to the card container by comparing the public key
              // XML; only those with an associated private key are kept.
              returnCertList.AddRange(certStore.Certificates.Cast<X509Certificate2>()
                               .Where(cert => cert.PublicKey.Oid.Value == "1.2.840.113549.1.1.1" && cert.PublicKey.Key.ToXmlString(false) == pubKeyXml && cert.HasPrivateKey));
            }
            catch (Exception e)
            {
              // Any failure for one container, such as an empty or non-RSA container, is logged
              // and the remaining containers are still scanned.
              Logger.GetInstance().Info(this, "Do nothing because there is an invalid object stored on smartcard, exception=" + e);
            }
          }
        }
        else
        {
          if (getKeyContainersTask.Exception != null)
          {
            // Reached only if Wait did not already throw; kept as a fallback for a faulted task
            // without an exception.
            throw getKeyContainersTask.Exception;
          }
          throw new Exception("Unknown error while detecting SmartCard");
        }
      }
      finally
      {
        // Closing runs whether enumeration succeeded or threw, so the store handle is never left
        // open.
        certStore?.Close();
      }
      return returnCertList;
    }

    private static class NativeMethods
    {
      public const uint ProvRsaFull = 1;
      /// <summary>
      /// CRYPT_VERIFYCONTEXT opens the provider without a key container, which is what container
      /// enumeration needs and avoids a PIN prompt.
      /// </summary>
      public const uint CryptVerifycontext = 0xF0000000;
      public const uint CryptFirst = 1;
      public const uint CryptNext = 2;
      /// <summary>
      /// ERROR_NO_MORE_ITEMS marks the normal end of the CRYPT_NEXT enumeration.
      /// </summary>
      public const uint ErrorNoMoreItems = 259;
      public const uint PpEnumcontainers = 2;

      [DllImport("advapi32.dll", EntryPoint = "CryptAcquireContext", SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
      public static extern bool CryptAcquireContext(ref IntPtr phProv, [MarshalAs(UnmanagedType.LPStr)] string pszContainer, [MarshalAs(UnmanagedType.LPStr)] string pszProvider, uint dwProvType, uint dwFlags);

      /// <summary>
      /// pbData is marshalled as an ANSI string buffer; pdwDataLen is in and out, holding the
      /// buffer size on entry and the written length on return.
      /// </summary>
      [DllImport("advapi32.dll", EntryPoint = "CryptGetProvParam", SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
      public static extern bool CryptGetProvParam(IntPtr hProv, uint dwParam, [MarshalAs(UnmanagedType.LPStr)] StringBuilder pbData, ref uint pdwDataLen, uint dwFlags);

      [DllImport("advapi32.dll", EntryPoint = "CryptReleaseContext", SetLastError = true)]
      public static extern bool CryptReleaseContext(IntPtr hProv, uint dwFlags);
    }
      
    /// <summary>
    /// Return the list of key containers. Q like the keycontainers stored in microsoft container
    /// stored at C:\Users\youruser\AppData\Roaming\Microsoft\Crypto\Keys
    /// 
    /// We use our own context, our own enum loop the the crypto API until we got all keycontainers
    /// from base crypt provider.
    /// 
    /// This piece of code is needed to get all certificates from smartcard.
    /// By default the base crypt provider asks for a PIN only for the private keys and not for the containers.
    /// This can end up in displaying only a subset of the keys if the smartcard itself is not holding 
    /// at least one private key (i.e. the SSDji card). 
    /// The method used in this context shows all certs stored on card regardless having at least
    /// one private key or not. Else there may be a case where only sub set of certs is listed
    /// </summary>
    private Task<IEnumerable<string>> GetKeyContainers()
    {
      // A new completion source per call; the previous one is replaced, so only the latest call's
      // task is completed.
      _taskCompletionSource = new TaskCompletionSource<IEnumerable<string>>();
      // Runs on a thread-pool thread so that a hung native call does not block the watchdog, which
      // then fails the task instead.
      Task.Factory.StartNew(KeyContainers);
      return _taskCompletionSource.Task;
    }
    private void KeyContainers()
    {
      List<string> containers = new List<string>();
      IntPtr hProv = IntPtr.Zero;
      try
      {
        int tryCtr = 0;
        _exit = false;
        // AutoReset is false so the watchdog fires at most once per enumeration.
        _timer = new Timer {Interval = 10000, AutoReset = false};
        _timer.Elapsed += WatchdogTimeout;
        _timer.Start();
        // We need a retry loop, because we want to assure we start enumerating 
        // key containers with a SCardListReaders (and first SCardConnect in CryptAcquireCOntext) after
        // destruction of multiple smartcard contexts. Since we might have called multiple times
        // CryptReleaseContext during reading private, public key or Certificates.
        // CryptReleaseContext causes an asynchronous rundown (see SCardReleaseContext description
        // in MSDN\Platform SDK\Smart Card Tutorial\SCardReleaseContext
        while (!_exit)
        {
          // At most two attempts: the first failure only retries, the second throws and fails the
          // task.
          try
          {
            if (!NativeMethods.CryptAcquireContext(ref hProv, null, ProviderName, NativeMethods.ProvRsaFull, NativeMethods.CryptVerifycontext))
            {
              Logger.GetInstance().Info(this, "Error retrieving KeyContainer from smartcard in CryptAcquireContext");
              throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
            }
            Logger.GetInstance().Info(this, "CryptAcquireContext succeeded");
            _exit = true;
          }
          catch (Exception e)
          {
            tryCtr++;
            string additionalText = "";
            if (e.Message != null)
              additionalText = e.Message.Replace("\r", "").Replace("\n", "");
            Logger.GetInstance().Error(this, "Accessing key container on Smartcard failed, try again now (workaround): " + additionalText);
            if (tryCtr == 2)
            {
              // The last Win32 error may have been overwritten by logging since the failing call,
              // so this code is best effort.
              int crypterr = Marshal.GetLastWin32Error();
              throw new Exception("Error retrieving KeyContainer from smartcard (PpEnumcontainers):" + crypterr + ", text:" + new System.ComponentModel.Win32Exception(crypterr).Message);
            }
          }
        }
        try
        {
          // Passing a null buffer with CRYPT_FIRST returns the largest container name length in
          // pcbData.
          uint pcbData = 0;
          // first query for length of return buffer, length of pcbData
          uint flags = NativeMethods.CryptFirst;
          if (!NativeMethods.CryptGetProvParam(hProv, NativeMethods.PpEnumcontainers, null, ref pcbData, flags))
          {
            Logger.GetInstance().Error(this, "Error retrieving Provider Param from smartcard in CryptGetProvParam");
            int crypterr = Marshal.GetLastWin32Error();
            throw new Exception("Error retrieving KeyContainer from smartcard (PpEnumcontainers):" + crypterr + ", text:" + new System.ComponentModel.Win32Exception(crypterr).Message);
          }
          Logger.GetInstance().Info(this, "CryptGetProvParam succeeded");

          // second query until we got all container
          uint maxLen = pcbData;
          for (StringBuilder pContainer = new StringBuilder((int)pcbData + 1); NativeMethods.CryptGetProvParam(hProv, NativeMethods.PpEnumcontainers, pContainer, ref pcbData, flags); flags = NativeMethods.CryptNext, pcbData = maxLen)
          {
            containers.Add(pContainer.ToString());
            Logger.GetInstance().Info(this, "CryptGetProvParam get serial number=" + pContainer);

          }
          // The loop ends when CryptGetProvParam returns false; only ERROR_NO_MORE_ITEMS counts as
          // a normal end, any other code fails.
          int cryptErr = Marshal.GetLastWin32Error();
          if (cryptErr != NativeMethods.ErrorNoMoreItems)
          {
            Exception e = new Exception("Error retrieving KeyContainer from smartcard (PpEnumcontainers):" + cryptErr + ", text:" + new System.ComponentModel.Win32Exception(cryptErr).Message);
            Logger.GetInstance().Error(this, e.ToString());
            throw e;
          }

        }
        finally
        {
          // The handle is released and zeroed here, so the outer catch sees zero and does not
          // release it a second time.
          if (hProv != IntPtr.Zero)
          {
            if (!NativeMethods.CryptReleaseContext(hProv, 0))
            {
              Logger.GetInstance().Error(this, "Error retrieving KeyContainer from smartcard in CryptReleaseContext");
              throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
            }
            hProv = IntPtr.Zero;
          }
        }
        // The watchdog is stopped only on success; on failure it may still fire later, and
        // TrySetException then does nothing.
        _timer.Stop();
        Logger.GetInstance().Info(this, "Smartcard context successfully retrieved");
        // SetResult throws if the watchdog already completed the task; that exception reaches the
        // catch below and TrySetException is ignored.
        _taskCompletionSource.SetResult(containers);
      }
      catch (Exception exc)
      {
        if (hProv != IntPtr.Zero)
        {
          if (!NativeMethods.CryptReleaseContext(hProv, 0))
          {
            string cryptErrText = new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error()).Message;
            Logger.GetInstance().Error(this, "Error retrieving KeyContainer from smartcard, crypt error=" + cryptErrText + ", hprov=" + hProv + ", exception=" + exc);
          }
          else
          {
            string cryptErrText = new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error()).Message;
            Logger.GetInstance().Error(this, "Error retrieving KeyContainer from smartcard=" + cryptErrText + ", hprov=" + hProv + ", exception=" + exc);
          }
        }
        _taskCompletionSource.TrySetException(exc);

      }
    }

    
    /// <summary>
    /// Fails the pending task after 10 seconds and sets the exit flag; the blocked native call
    /// itself keeps running on its worker thread.
    /// </summary>
    private void WatchdogTimeout(object sender, ElapsedEventArgs e)
    {
      //if we are not able to read certificates from card within 10 secs, we asume the smartcard crypt provider is brroken
      //nobody.exe does not respond anymore, and there is no way to kill to hung nobody.exe in C#, because CryptAcquireContext is blocking call
      _timer.Stop();
      _exit = true;
      MComException error = new MComException(new MComRuntimeError(
        new MComError("tools", "communication", 553648422,
          "Timeout while waiting for SmartCard request.", "", "")));
      _taskCompletionSource.TrySetException(error);
    }
  }
}
