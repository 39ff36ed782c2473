using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Reflection;

/// <summary>
/// Console export of components into a .NET type library for use by COM components.
/// </summary>
public class SCULiAppTypeLibExporter
{
    /// <summary>
    /// Exports .NET types from the given assembly with the given filename of the type library.
    /// </summary>
    public static int Main(string[] args)
    {
        // Be there a sufficient amount of command line arguments?
        if (args.Length != 2)
            return (int)ExitCodes.MissingParameters;

        // The argument count is checked before this block, so exactly two arguments exist here:
        // the assembly path first and the type library path second.
        try
        {
            // Load the assembly with .NET types needed to be part of the type library.
            Assembly asm = Assembly.LoadFrom(args[0] /*filename of our library*/);

            // Initialize a new TypeLibConverter: Used to perform conversions between 
            // managed and unmanaged type libraries.
            TypeLibConverter typeLibConverter = new TypeLibConverter();

            // Create an instance of the manual conversion event handler.
            ConversionEventHandler eventHandler = new ConversionEventHandler();

            // Convert the .NET assembly supplied using the manual event handler.
            UCOMICreateITypeLib createtypelib = (UCOMICreateITypeLib)
                typeLibConverter.ConvertAssemblyToTypeLib(asm, args[1], TypeLibExporterFlags.None, eventHandler);


            // Write away all changes; that may be still present.
            createtypelib.SaveAllChanges();

            // Success is returned only after SaveAllChanges, so exit code 0 means the type library
            // was written to args[1].
            return (int)ExitCodes.Success;
        }//endtry
        catch (FileNotFoundException)
        {
            // This catch must stay before the general Exception catch, or C# rejects it as
            // unreachable. A missing assembly at args[0] ends here with exit code 2, and so can a
            // dependency that fails to load.
            return (int)ExitCodes.FileNotFoundException;
        }//endcatch
        catch (Exception)
        {
            // Every other failure returns exit code 3 and prints nothing, so the exit code is the
            // only sign of what went wrong.
            return (int)ExitCodes.FailException;
        }//endcatch
    }//end-Main
}//end-parentClass

/// <summary>Return some different codes when the tool exits.</summary>
internal enum ExitCodes
{
    /// <summary>Everything executed successfully.</summary>
    Success = 0,

    /// <summary>The executable was called with missing parameters.</summary>
    MissingParameters = 1,

    /// <summary>The specified file to export .NET to COM was not found.</summary>
    FileNotFoundException = 2,

    /// <summary>An unspecified error occured.</summary>
    FailException = 3
}//end-enum

/// <summary>
/// This class allows you to handle callbacks from the TypeLibConverter.
/// </summary>
public class ConversionEventHandler : ITypeLibExporterNotifySink
{
    /// <summary>
    /// This method will be called for warning type of issues and info.
    /// </summary>
    /// <param name="eventKind">The kind of callback.</param>
    /// <param name="eventCode">A code you need to find out yourself.</param>
    /// <param name="eventMsg">A supplied error/warning or information message.</param>
    public void ReportEvent(ExporterEventKind eventKind, int eventCode, string eventMsg)
    {
        //Can see any warnings with manually placed breakpoint here.
    }//end-ReportEvent

    /// <summary>
    /// This returns no type library for assemblies referenced by the exported one.
    /// </summary>
    public object ResolveRef(Assembly asm)
    {
        return null;
    }//end-ResolveRef

}//end-subClass

/// <summary>
/// The type library's ICreateTypeLib COM interface; its first nine methods are skipped, only SaveAllChanges is called.
/// </summary>
[ComImport, Guid("00020406-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface UCOMICreateITypeLib
{
    void _VtblGap1_9();
    void SaveAllChanges();
}
