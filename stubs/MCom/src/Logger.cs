// Stand-in for the MCom core library's logger (Welvalia.MCom.Internal.Logger); hands on to log4net.
using log4net;

namespace Welvalia.MCom.Internal
{
    public class Logger
    {
        private static readonly Logger Instance = new Logger();

        public static Logger GetInstance()
        {
            return Instance;
        }

        private static ILog For(object sender)
        {
            return LogManager.GetLogger(sender != null ? sender.GetType() : typeof(Logger));
        }

        public void Info(object sender, string message) { For(sender).Info(message); }
        public void Warning(object sender, string message) { For(sender).Warn(message); }
        public void Error(object sender, string message) { For(sender).Error(message); }
        public void Debug(object sender, string message) { For(sender).Debug(message); }
    }
}
