using Welvalia.Sculi;
using Welvalia.Sculi.Framework;

namespace Welvalia.Sculi.Framework
{
  /// <summary>
  /// Managed exceptions in Visibles Plugins
  /// </summary>
  public class NetPluginException : System.Exception
  {
    /// <summary>
    /// Constructor for Visibles NetPluginException
    /// </summary>
    /// <param name="message">Exception message</param>
    /// <param name="exception">System exception</param>
    public NetPluginException(string message, System.Exception exception)
      : base(message, exception)
    {
      // A trace is written only once the host has started; before that the exception is created
      // without any log entry. The message includes the inner exception's type name, so exception
      // must not be null while the host is running. The first argument passed to Trace is null.
      if (BootBase.IsSculiStarted)
        BootBase.Sculi.Tracer.Trace(null, TSculiTraceSeverity.etsError, string.Format("{0} occured in .Net Plugin. Thrown with message : {1}", exception.GetType().Name, message));
    }
  }
}
