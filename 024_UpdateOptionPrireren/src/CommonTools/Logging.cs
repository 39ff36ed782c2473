using System;
using System.Globalization;
using System.IO;
using System.Resources;

namespace UpdateOptionPrireren.CommonTools
{
    /// <summary>
    /// Process-wide singleton that writes to the console and to a timestamped log file.
    /// SetupLogging must run before any Log call, because logTo is null until then.
    /// </summary>
    public class Logging : IDisposable
    {
        public string logFilePath { get; set; }
        private static CultureInfo culture = CultureInfo.GetCultureInfoByIetfLanguageTag("en-US");
        private static ResourceManager rm = new ResourceManager("UpdateOptionPrireren.UpdatePrireren", typeof(UpdatePrireren).Assembly);
        private TextWriter[] logTo;
        private string appDir = string.Empty;
        private string logDir = string.Empty;
        private string logFileName = string.Empty;
        private string machineSerialString = string.Empty;
        private UInt32 verbosity = 0;
        private bool running = true;
        public bool IsRunning()
        {
            return running;
        }
        private bool m_blnIsDisposed = false;
        private static Logging instance = null;

        //
        // Constructor (private because singleton)
        //
        private Logging()
        {
        }

        // Finalizer
        ~Logging()
        {
            Dispose(false); // Finalizer calls Dispose(false)
        }
        #region IDisposable
        public void Dispose()
        {
            Dispose(true); // Dispose of unmanaged resources.
            System.GC.SuppressFinalize(this); // Suppress finalization.
        }

        // Dispose(bool disposing) executes in two distinct scenarios.
        // If disposing equals true, the method has been called directly
        // or indirectly by a user's code. Managed and unmanaged resources
        // can be disposed.
        // If disposing equals false, the method has been called by the
        // runtime from inside the finalizer and you should not reference
        // other objects. Only unmanaged resources can be disposed.
        protected virtual void Dispose(bool blnDisposing)
        {
            // Stop runs only on the first explicit Dispose. The finalizer path only sets the flag.
            if (!m_blnIsDisposed)
            {
                if (blnDisposing)
                {
                    // Free other state (managed objects).
                    Stop();
                }
            }

            m_blnIsDisposed = true;
        }
        #endregion
        public void SetAppDir(String _appDir)
        {
            appDir = _appDir;
        }

        public void SetLogDir(String _logDir)
        {
            logDir = _logDir;
        }

        public void SetMachineSerial(String _machineSerial)
        {
            machineSerialString = _machineSerial;
        }

        public String GetMachineSerial()
        {
                return machineSerialString;
        }

        private Logging(String _machineSerialString)
        {
            if (_machineSerialString != null)
            {
                machineSerialString = _machineSerialString;
            }
        }

        //
        // returns the singleton instance
        //
        public static Logging GetInstance(String _machineSerialString = null)
        {
            
            // The serial is applied only when the instance is first created; later arguments are
            // ignored.
            if (instance == null)
            {
                instance = new Logging(_machineSerialString);
            }
            return instance;
        }

        //
        // Called before printing log messages so we have a filename for logfile
        //
        public void SetupLogging()
        {
            try
            {
                // Defaults logDir to appDir\log only when no log directory was set. If both are
                // empty, CreateDirectory throws and the error is rewrapped below.
                if (!String.IsNullOrEmpty(appDir) && String.IsNullOrEmpty(logDir))
                {
                    logDir = appDir + "\\log";
                }
                if (!Directory.Exists(logDir))
                {
                    Directory.CreateDirectory(logDir);
                }
            }
            catch (Exception e)
            {
                throw new Exception(Logging.__("_errorCreatingAppDir") + "\n" + e.Message);
            }

            // Without a serial, the user is prompted. The answer gets the "serial_" prefix.
            if (machineSerialString == string.Empty)
            {
                Console.Write(Logging.__("_infoEnterMachineSerial"));
                machineSerialString = "serial_" + Console.ReadLine();
            }
            // Index 0 is the console and index 1 the file; Log relies on this order.
            logTo = new TextWriter[2];
            logTo[0] = Console.Out;

            // Minute resolution: a second setup in the same minute with the same serial produces
            // the same name, and StreamWriter overwrites that file.
            logFileName = DateTime.Now.Year.ToString("0000") + "_" + DateTime.Now.Month.ToString("00") +
                "_" + DateTime.Now.Day.ToString("00") + "_" + DateTime.Now.Hour.ToString("00") + "_" +
                DateTime.Now.Minute.ToString("00") + "_" + "UpdatePRIREREN_v3.1" + "_" + machineSerialString + ".log";

            try
            {
                // If this fails, logTo[1] stays null and Log writes to the console only.
                logTo[1] = new StreamWriter(logDir + "\\" + logFileName);
            }
            catch (Exception e)
            {
                // Write this specific error to stdout since this is log
                System.Console.WriteLine(Logging.__("_errorCreatingLogWriter") + "\n" + e.Message);
            }

            logFilePath = logDir + "\\" + logFileName;

            this.running = true;
        }

        //
        // Reads a line from the console and writes it to the logfile
        //
        public string ReadLineAndLogToFile()
        {
            string stdLine = Console.ReadLine();
            Log("USER_INPUT:" + stdLine, logTo, false);
            return stdLine;
        }


        /// <summary>
        /// GetString from resource file by name
        /// </summary>
        /// <param name="s">resource name</param>
        public static string __(string s)
        {
            return Logging.rm.GetString(s, Logging.culture);
        }

        /// <summary>
        /// logToFileAndStdout is passed as userMessage, so false keeps the message off the console
        /// unless verbosity is nonzero.
        /// </summary>
        public void Log(string logMessage, bool logToFileAndStdout = true, bool addNewLine = true)
        {
            Log(logMessage, logTo, logToFileAndStdout, addNewLine);
        }

        /// <summary>
        /// userMessage is false here, so ReadLineAndLogToFile records input in the file without
        /// echoing it again.
        /// </summary>
        public void Log(string logMessage, TextWriter[] messageWriters, bool addNewLine)
        {
            Log(logMessage, messageWriters, false, addNewLine);
        }

        /// <summary>
        /// _logMessage_ is the log message
        /// _messageWriters_ is an array of writers to put the message onto
        /// _userMessage_ is TRUE when it is a message to the user (shown regardless of verbosity)
        /// _addNewLine_ is TRUE when a new line must be added
        /// </summary>
        public void Log(string logMessage, TextWriter[] messageWriters, bool userMessage, bool addNewLine)
        {
            if (messageWriters[0] != null)
            {
                // The console shows only user messages unless verbosity is nonzero; the file
                // receives every message.
                if (userMessage || verbosity != 0)
                {
                    messageWriters[0].Flush();
                    if(addNewLine)  messageWriters[0].WriteLine(logMessage);
                    else            messageWriters[0].Write(logMessage);
                }
            }
            if (messageWriters[1] != null)
            {
                messageWriters[1].Flush();

                if(addNewLine)  messageWriters[1].WriteLine(logMessage);
                else            messageWriters[1].Write(logMessage);
            }
        }

        //
        // Writes "Logfile written to ..." message and then closes the logfile
        //
        public void Stop()
        {
            // Logged before the writers close so the closing message still reaches the file.
            Log(String.Format(__("_infoLogFileMsg"), logFilePath), true, true);

            foreach (TextWriter w in logTo)
            {
                // Skipped so closing the log does not close standard output.
                if (w == Console.Out) continue;
                try
                {
                    w.Close();

                }
                catch (Exception e)
                {
                    // Write this specific error to stdout since this is log
                    System.Console.WriteLine(Logging.__("_errorClosingLogger") + "\n" + e.Message);
                }
            }
            running = false;
        }
    }
}
