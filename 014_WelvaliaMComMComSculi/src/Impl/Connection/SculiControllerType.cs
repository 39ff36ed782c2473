/*
 * COM-visible list of controller kinds, taken by ConnectEthernetAsync and reported by
 * ControllerType, numbered 0 to 8 with CtUnknown last.
 */
using System;
using System.Runtime.InteropServices;

namespace Welvalia.MCom.MComSculi.Impl.Connection
{
    [Guid("44044DBB-CCD9-4862-8E55-F3925EE31FEF")]
    [ComVisible(true)]
    public enum SculiControllerType
    {
        CtLidec = 0,
        CtUPCR = 1,
        CtDC4 = 2,
        CtDC5 = 3,
        CtMaster4MCC = 4,
        CtMaster4EMT = 5,
        CtUEC3 = 6,
        CtMaster5 = 7,
        CtUnknown = 8
    }
}
