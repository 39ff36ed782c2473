#pragma warning disable 1591

namespace Welvalia.Sculi
{
    using System.Runtime.InteropServices;
    using Welvalia.Sculi;
    using Welvalia.Sculi.Framework;
    

    /// <summary>
    /// This ComImport interface must match the host's COM type library. The Guid and every DispId
    /// have to stay as declared. Members must also keep their order, because the runtime binds
    /// calls by that layout.
    /// </summary>
    [ComImport()]
    [Guid("C8841217-25AD-459E-9DB0-071861602D1C")]
    public interface ISculi
    {
        /// <summary>
        /// Read-only property; it has no setter.
        /// </summary>
        ISculiTracer Tracer
        {
            [DispId(112 /* 0x70 */)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Takes an index and returns the matching plugin context.
        /// </summary>
        [DispId(121 /* 0x79 */)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ISculiPluginsContext Context(
            [In()] int Index
        );

        /// <summary>
        /// The getter and setter share DispId 123, as COM does for the get and put halves of one
        /// property.
        /// </summary>
        int ActiveContextIndex
        {
            [DispId(123 /* 0x7b */)]
            get;
            [DispId(123 /* 0x7b */)]
            [param: In()]
            set;
        }

        /// <summary>
        /// Both strings are passed to COM as BSTRs.
        /// </summary>
        [DispId(124 /* 0x7c */)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ISculiPluginsContext CreateContext(
            [In()] [MarshalAs(UnmanagedType.BStr)] string FactoryName,
            [In()] [MarshalAs(UnmanagedType.BStr)] string HelpTopic
        );

        /// <summary>
        /// The factory identifier is passed as a BSTR.
        /// </summary>
        [DispId(165 /* 0xa5 */)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ISculiPlugin CreatePlugin(
            [In()] [MarshalAs(UnmanagedType.BStr)] string FactoryIdentifier
        );

        /// <summary>
        /// Called by a plug-in's Boot to hand its factory to the host.
        /// </summary>
        void RegisterPluginFactory(
            [In()] [MarshalAs(UnmanagedType.Interface)] ISculiPluginFactory PluginFactory
        );

        /// <summary>
        /// The plug-in the host already holds for the factory, or null.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        ISculiPlugin GetPluginFromFactory(
            [In()] [MarshalAs(UnmanagedType.BStr)] string FactoryIdentifier
        );
    }
}
