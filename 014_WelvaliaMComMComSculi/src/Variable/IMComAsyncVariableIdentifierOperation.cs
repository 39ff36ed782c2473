/*
 * COM dual interface for polling an asynchronous variable-identifier operation: State returns its
 * TSculiAsyncOperationState and Error returns an ApplicationException.
 */
using System;
using Welvalia.Sculi;
using System.Runtime.InteropServices;

namespace Welvalia.MCom.MComSculi.Variable
{
    [Guid("D2719F9B-6AF3-44C8-A4BF-F25A8B02C80A")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IMComAsyncVariableIdentifierOperation
    {
        TSculiAsyncOperationState State();

        ApplicationException Error();
    }
}
