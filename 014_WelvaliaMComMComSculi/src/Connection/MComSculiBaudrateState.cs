/*
 * Maps each supported serial baudrate to an index, from 0 for 9600 up to 4 for 115200.
 */
namespace Welvalia.MCom.MComSculi.Connection
{
    /// <summary>
    /// Available baudrates.
    /// </summary>
    public enum MComSculiBaudrateState
    {
        Baudrate9600 = 0,
        Baudrate19200 = 1,
        Baudrate38400 = 2,
        Baudrate57600 = 3,
        Baudrate115200 = 4
    }
}
