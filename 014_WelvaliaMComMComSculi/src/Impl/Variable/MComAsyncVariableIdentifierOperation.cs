/*
 * Holds the outcome of an asynchronous variable identifier lookup for COM clients. Whoever runs
 * the operation fills in the variable list, state and error through the setters, and clients read
 * them back through the matching getters. Nothing is copied or validated, so each getter returns
 * the last value set, or null or the default value if none was set.
 */
using System;
using Welvalia.MCom.SpsMonitoring.Variable;
using Welvalia.Sculi;
using Welvalia.MCom.MComSculi.Variable;
using Welvalia.MCom.MComSculi.Impl.Utility;
using Welvalia.MCom.Internal;

namespace Welvalia.MCom.MComSculi.Impl.Variable
{
    /// <summary>
    /// ClassInterfaceType.None exposes only the implemented interface to COM, and the fixed Guid
    /// keeps the class identifier stable.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("67C3D18B-2D97-4042-8F2B-9EF1AB3754CF")]
    public class MComAsyncVariableIdentifierOperation : Welvalia.MCom.MComSculi.Variable.IMComAsyncVariableIdentifierOperation
    {
        private ISculiVariable[] _varList;
        private TSculiAsyncOperationState _state;
        private ApplicationException _error;

        public ISculiVariable[] VariableList()
        {
            return _varList;
        }

        public TSculiAsyncOperationState State()
        {
            return _state;
        }

        public ApplicationException Error()
        {
            return _error;
        }

        public void SetVariableList(ISculiVariable[] varList)
        {
            _varList = varList;
        }

        public void SetState(TSculiAsyncOperationState state)
        {
            _state = state;
        }

        public void SetError(ApplicationException error)
        {
            _error = error;
        }
    }
}
