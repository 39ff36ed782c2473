/*
 * Console harness that passes three fixed package paths, one at a time, to
 * UpdateVersionChecker.IsUpdateForSecureBootValid and prints each result between separator lines,
 * then waits for Enter before exiting.
 */
using System;
using UpdateOptionPrireren.CommonTools.UpdateVersionCheck;

namespace UpdateOptionPrireren
{
    public class Tester
    {
        /// <summary>
        /// Results for these paths are only printed, never compared with any expected value.
        /// </summary>
        private static string _packageNameTrue = "UpdateL3x\\system_update.deb";
        private static string _packageNameFalse = "UpdateL3\\system_update_2.1.0.deb";
        private static string _packageNameError = "Update\\fullupdate_IDX043.zip";

        public static void Main(string[] args)
        {
            Console.WriteLine("Start Testing\n\n");
            Test(_packageNameTrue);
            Console.WriteLine("\n");
            Test(_packageNameFalse);
            Console.WriteLine("\n");
            Test(_packageNameError);
            Console.WriteLine("\n\nDone Testing!");
            // Keeps the console window open until Enter is pressed.
            Console.ReadLine();
        }

        private static void Test(string fileName)
        {
            Console.WriteLine("-------------------------");
            // Any exception from the check is caught and its message printed, so one failing path
            // does not stop the remaining tests.
            try
            {
                Console.WriteLine("Testing File: " + fileName);
                Console.WriteLine("\nUpdate Valid For Secure Boot:  " + UpdateVersionChecker.IsUpdateForSecureBootValid(fileName, false)
                    .ToString() + "\n");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            Console.WriteLine("-------------------------");
        }
    }
}
