/*
 * Declares target queries and commands: an options report, a snapshot, available options as a
 * list, as pairs or as strings with their separators, running a command checked against an
 * expected success string, and rebooting. Several operations have a matching ...Executing query
 * that returns bool.
 */
using System.Collections.Generic;

namespace UpdateOptionPrireren.Interfaces
{
    public interface IOptionPrireren
    {
        string GetPrirerenOptionsReport(bool log = true);
        
        bool OptionReportExecuting();
        
        string CreateSnapshot();

        List<string> GetAvailableOptions();
        
        List<KeyValuePair<string, string>> GetAvailableOptionsAndDesc();
        
        string GetAvailableOptions2();
        
        string GetAvailableOptionsAndDesc2();
        
        bool AvailableOptionsExecuting();
        
        string GetSeparatorForOption();
        
        string GetSeparatorForOptionDesc();

        bool ExecuteCmdOnPrireRen(string cmd, string cmdSuccess);

        bool OptionCmdExecuting();
        
        string GetCmdOutput();
        
        void PrirerenReboot();
        
        bool RebootExecuting();
    }
} /* namespace UpdateOptionPrireren.Interfaces */
