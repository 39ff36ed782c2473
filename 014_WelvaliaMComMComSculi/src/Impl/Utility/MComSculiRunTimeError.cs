/*
 * Exposes an MComRuntimeError to COM clients through four accessor methods. When the wrapped error
 * has no Error entry, each accessor returns an empty string or 0 instead of failing.
 */
using Welvalia.MCom.MComSculi.Connection;
using System;
using System.Runtime.InteropServices;

namespace Welvalia.MCom.MComSculi.Impl.Utility
{
    /// <summary>
    /// With ClassInterfaceType.None, COM sees only IMComSculiRunTimeError.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("82FCA973-B7C6-4863-9F63-0B548D23A4F5")]
    class MComSculiRunTimeError : IMComSculiRunTimeError
    {
        private MComRuntimeError _error;

        public MComSculiRunTimeError(MComRuntimeError error)
        {
            _error = error;
        }

        public string Message()
        {
            return _error.Error != null ? _error.Error.DefaultText : "";
        }

        public string Group()
        {
            return _error.Error != null ? _error.Error.Group : "";
        }

        public string Subgroup()
        {
            return _error.Error != null ? _error.Error.Subgroup : "";
        }

        public UInt32 Code()
        {
            return _error.Error != null ? _error.Error.Code : 0;
        }
    }
}
