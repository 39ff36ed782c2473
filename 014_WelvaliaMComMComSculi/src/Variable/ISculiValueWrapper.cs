/*
 * Exposes one value to COM clients in three forms: as a string, a double or an int.
 */
using System;
using System.Runtime.InteropServices;

namespace Welvalia.MCom.MComSculi.Variable
{

    [Guid("C8B987E5-1407-4E50-BCDA-30DA54D49EF0")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]

    public interface ISculiValueWrapper
    {
        String AsString();

        double AsDouble();

        int AsInt();
    }
}
