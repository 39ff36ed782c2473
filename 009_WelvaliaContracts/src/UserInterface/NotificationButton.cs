namespace Welvalia.Contracts.UserInterface
{
    /// <summary>
    /// Used for the various types of buttons the user can click on in a Dialog Box
    /// </summary>
    public enum NotificationButton
    {
        /// <summary>
        /// OK Button.
        /// </summary>
        OK = 0,

        /// <summary>
        /// OK and Cancel buttons.
        /// </summary>
        OKCancel = 1,

        /// <summary>
        /// Yes, No, and Cancel buttons
        /// </summary>
        YesNoCancel = 3,

        /// <summary>
        /// Yes and No buttons.
        /// </summary>
        YesNo = 4
    }
}
