namespace Welvalia.Contracts.UserInterface
{
    /// <summary>
    /// Used in order to check which button the user has selected from <see cref="NotificationButton"/>
    /// </summary>
    public enum PromptResult
    {
        /// <summary>
        /// None was pressed.
        /// </summary>
        None,

        /// <summary>
        /// Pressed OK.
        /// </summary>
        OK,

        /// <summary>
        /// Pressed Cancel.
        /// </summary>
        Cancel,

        /// <summary>
        /// Pressed Yes.
        /// </summary>
        Yes = 6,

        /// <summary>
        /// Pressed No.
        /// </summary>
        No = 7
    }
}
