/*
 * Runs the one device action chosen by the first argument and prints its result. It then prints
 * the tool's error message, stops the device finder and disposes the tool, whichever path was
 * taken. When the connection fails, only that failure is printed. An exception is caught and its
 * message printed, and in both of those cases the exit code stays 0.
 */
using System;

namespace UpdateOptionPrireren.CommandMode
{
    /// <summary>
    /// Command-mode start: creates UpdatePrireren with the arguments, connects and runs what the first
    /// argument asks. The exit code is StartUpdate's for -u (the software version after the update, 0 on error).
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            bool cmdMode = false;
            var tool = new UpdatePrireren(args, ref cmdMode);
            // Only -u changes this value. Every other command and every failure returns 0.
            int exitCode = 0;

            try
            {
                if (!tool.IsConnected())
                    Console.WriteLine("Cannot connect to the PrireRen at " + tool.GetIPAddress());
                else
                    switch (args.Length > 0 ? args[0] : string.Empty)
                    {
                        case "-u": exitCode = tool.StartUpdate(); Console.WriteLine("Software version after the update: " + exitCode); break;
                        case "-v": Console.WriteLine("IP address: " + tool.GetIPAddress() + "\nSoftware version: " + tool.GetSoftwareVersion()); break;
                        case "-r": Console.WriteLine(tool.GetPrirerenOptionsReport()); break;
                        case "-o": Console.WriteLine(tool.GetAvailableOptions2()); break;
                        case "-d": Console.WriteLine(tool.GetAvailableOptionsAndDesc3()); break;
                        // The -x command needs both a command and its success text. With fewer
                        // arguments it falls through to the usage line, as -p does without a
                        // package.
                        case "-x" when args.Length > 2: Console.WriteLine("Success: " + tool.ExecuteCmdOnPrireRen(args[1], args[2]) + "\n" + tool.GetCmdOutput()); break;
                        case "-s": Console.WriteLine("Snapshot: " + tool.CreateSnapshot()); break;
                        case "-b": tool.PrirerenReboot(); break;
                        case "-p" when args.Length > 1: tool.UpdateSoftware(args[1]); break;
                        case "-f": tool.UpdateFirmware(); break;
                        default:
                            Console.WriteLine("UpdatePrireren -u | -v | -r | -o | -d | -x <command> <success text> | -s | -b | -p <package> | -f");
                            break;
                    }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            // Runs after success, failure or a caught exception alike. A throw from these cleanup
            // calls themselves would escape Main.
            Console.WriteLine(tool.ErrorMessage());
            tool.StopDeviceFinder();
            ((IDisposable)tool).Dispose();
            return exitCode;
        }
    }
}
