/*
 * COM dual interface for polling an asynchronous variable-information operation: State returns its
 * TSculiAsyncOperationState and Error returns an ApplicationException.
 */
using System;
using Welvalia.Sculi;
using System.Runtime.InteropServices;

namespace Welvalia.MCom.MComSculi.Variable
{
    [Guid("3DF4F5C7-D0D0-43E2-88D0-C386DD2EF03F")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IMComAsyncVariableInformationOperation
    {
        TSculiAsyncOperationState State();

        ApplicationException Error();
    }
}
