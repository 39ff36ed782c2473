namespace Welvalia.Sculi
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>   Values that represent TVariableValueType. </summary>
    [Guid("E2589401-89FC-4A19-A77B-677D964202DF")]
    public enum TVariableValueType
    {
        /// <summary>   Type of the vv.  </summary>
        vvtReal = 1,
        /// <summary>   Type of the vv.  </summary>
        vvtInteger = 2,
        /// <summary>   Type of the vv.  </summary>
        vvtBoolean = 3,
        /// <summary>   Type of the vv.  </summary>
        vvtDateTime = 4,
        /// <summary>   Type of the vv.  </summary>
        vvtString = 5,
        /// <summary>   Type of the vv.  </summary>
        vvtEnumerated = 6
    }
}
