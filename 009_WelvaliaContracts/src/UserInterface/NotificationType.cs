namespace Welvalia.Contracts.UserInterface
{
    /// <summary>
    /// Contains the various supported user notification types.
    /// </summary>
    public enum NotificationType
    {
        /// <summary>
        /// General information.
        /// </summary>
        Information,

        /// <summary>
        /// A warning or notice
        /// </summary>
        Warning,

        /// <summary>
        /// Indicates an error has occured.
        /// </summary>
        Error,

        /// <summary>
        /// A confirmation is needed.
        /// </summary>
        Question,

        /// <summary>
        /// Indicates an exception was caught.
        /// </summary>
        Exception
    }
}
