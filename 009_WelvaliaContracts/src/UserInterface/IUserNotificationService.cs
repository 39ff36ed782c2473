namespace Welvalia.Contracts.UserInterface
{
    using System;

    /// <summary>
    /// Service for notifying the user or log software events.
    /// </summary>
    public interface IUserNotificationService
    {
        /// <summary>
        /// Notifies the user of a given event.
        /// </summary>
        /// <param name="title">Notification title</param>
        /// <param name="message">The notification message string</param>
        /// <param name="type">The type of notification to display</param>
        void NotifyUser(string title, string message, NotificationType type);

        /// <summary>
        /// Notifies the user of a given event.
        /// </summary>
        /// <param name="message">The notification message string</param>
        /// <param name="type">The type of notification to display</param>
        void NotifyUser(string message, NotificationType type);

        /// <summary>
        /// Notifies the user of a given event.
        /// </summary>
        /// <param name="exception">Exception</param>
        /// <param name="message">Additional message</param>
        void NotifyUserOfException(Exception exception, string message);

        /// <summary>
        /// Notifies the user of a given event and allows them to enact on it.
        /// </summary>
        /// <param name="title">Notification title</param>
        /// <param name="message">The notification message string</param>
        /// <param name="type">The type of notification to display</param>
        /// <param name="buttons">Which buttons should be displayed?</param>
        PromptResult PromptUser(string title, string message, NotificationType type, NotificationButton buttons);

        /// <summary>
        /// Notifies the user of a given event and allows them to enact on it.
        /// </summary>
        /// <param name="message">The notification message string</param>
        /// <param name="type">The type of notification to display</param>
        /// <param name="buttons">Which buttons should be displayed?</param>
        PromptResult PromptUser(string message, NotificationType type, NotificationButton buttons);
    }
}
