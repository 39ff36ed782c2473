/*
 * Tests three parts: Liuid parsing, expiry in Master5Entries, and the exit codes of the type
 * library exporter. Liuid gets long V2 and V1 strings, a six-field short form and malformed input.
 * Master5Entries is tested by backdating one entry. The exporter is run as a separate process
 * under mono.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Cross.Enums;
using Cross.Master5;
using Xunit;

public class LiuidTests
{
    [Fact]
    public void LongAndShortFormsParse()
    {
        // Counting the "PME1.ID2" prefix as field one, the test expects the seventh field (MS1) as
        // MasterId and the third (OEM) as OemName.
        var v2 = new Liuid("PME1.ID2:MC:OEM:SER:MT:ST:MS1:CC:CT:CS1:SW:PID:PIX");
        Assert.True(v2.IsValid);
        Assert.Equal(LiuidVersionEnum.V2, v2.Version);
        Assert.Equal("MS1", v2.MasterId);
        Assert.Equal("OEM", v2.OemName);

        // The V1 form has no OEM and SER fields; the last of its ten fields after the prefix, PIX,
        // is expected as SwProjectIndexNumber.
        var v1 = new Liuid("PME1.ID:MC:MT:ST:MS1:CC:CT:CS1:SW:PID:PIX");
        Assert.True(v1.IsValid);
        Assert.Equal("PIX", v1.SwProjectIndexNumber);

        // Without a prefix, the fourth field (MS2) is read as the machine serial number and
        // MasterId falls back to "Undefined".
        var shortForm = new Liuid("MC:MT:ST:MS2:CC:CT");
        Assert.Equal("MS2", shortForm.MachineSerialNumber);
        Assert.Equal("Undefined", shortForm.MasterId);

        // Too few fields after the prefix, and a null string, both give an invalid Liuid rather
        // than an exception.
        Assert.False(new Liuid("PME1.ID:only:three").IsValid);
        Assert.False(new Liuid(null).IsValid);
    }
}

public class Master5EntriesTests
{
    [Fact]
    public void EntriesUnseenForTwoMinutesAreHidden()
    {
        var entries = new Master5Entries();
        entries.Update("tcp://a", "M1", "L1");
        entries.Update("tcp://b", "M2", "L2");
        // Sets a's LastSeen to 121 seconds ago, one second past two minutes; the change has to
        // reach the stored entry for the next GetEntries call to hide it.
        entries.GetEntries().Single(e => e.Url == "tcp://a").LastSeen = DateTime.Now.AddSeconds(-121);

        Assert.Equal(new[] { "tcp://b" }, entries.GetEntries().Select(e => e.Url));

        // Updating a again renews its LastSeen, so both entries are listed again.
        entries.Update("tcp://a", "M1", "L1");
        Assert.Equal(2, entries.GetEntries().Length);
    }
}

public class TypeLibExporterTests
{
    private static int Run(params string[] args)
    {
        // Climbs five folders from the test output folder to reach the exporter's Debug net48
        // build in 023_part.
        var exe = Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "..", "023_part", "bin", "Debug", "net48", "SCULiAppTypeLibExporter.exe");
        // The path is quoted, but the arguments are joined with single spaces, so an argument that
        // contains a space would reach the exporter as two.
        var info = new ProcessStartInfo("mono", "\"" + Path.GetFullPath(exe) + "\" " + string.Join(" ", args)) { UseShellExecute = false };
        using (var process = Process.Start(info))
        {
            process.WaitForExit();
            return process.ExitCode;
        }
    }

    /// <summary>
    /// Exit code 1 is expected when only one argument is given.
    /// </summary>
    [Fact]
    public void WrongArgumentCountGivesOne() => Assert.Equal(1, Run("only-one"));

    /// <summary>
    /// Exit code 2 is expected when two arguments are given but the assembly file does not exist.
    /// </summary>
    [Fact]
    public void MissingAssemblyGivesTwo() => Assert.Equal(2, Run("/no/such/assembly.dll", "out.tlb"));
}
