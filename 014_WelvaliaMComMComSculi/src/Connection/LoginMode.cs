namespace Welvalia.MCom.MComSculi.Connection
{
    /// <summary>
    /// Login mode used for the controller.
    /// </summary>
    public enum LoginMode
    {
        /// <summary>
        /// Values are fixed at 0 and 1 because they cross the COM boundary as integers.
        /// </summary>
        ModeLs = 0,
        ModeLi = 1
    }
}
