namespace Welvalia.Contracts.UserInterface
{
    /// <summary>
    /// Each shortcut only fixes the NotificationType and forwards to the interface overload that
    /// takes no title, so the implementing service decides what title to show.
    /// </summary>
    public static class UserNotificationServiceExtensionMethods
    {
        /// <summary>
        /// Shortcut to Inform
        /// </summary>
        public static void InformUser(this IUserNotificationService service, string message)
        {
            // Plain notifications return nothing; the overloads that take buttons go through
            // PromptUser and hand back the PromptResult.
            service.NotifyUser(message, NotificationType.Information);
        }
    
        /// <summary>
        /// Shortcut to Inform
        /// </summary>
        public static PromptResult InformUser(this IUserNotificationService service, string message, NotificationButton buttons)
        {
            return service.PromptUser(message, NotificationType.Information, buttons);
        }
    
        /// <summary>
        /// Shortcut to notify of an exception without an additional message
        /// </summary>
        public static void NotifyUserOfException(this IUserNotificationService service, System.Exception exception)
        {
            // Passes null as the additional message, so implementations of NotifyUserOfException
            // must accept a null message.
            service.NotifyUserOfException(exception, null);
        }
    
        /// <summary>
        /// Shortcut to Error
        /// </summary>
        public static PromptResult PromptUserAboutError(this IUserNotificationService service, string message, NotificationButton buttons)
        {
            return service.PromptUser(message, NotificationType.Error, buttons);
        }
    
        /// <summary>
        /// Shortcut to Question
        /// </summary>
        public static PromptResult QuestionUser(this IUserNotificationService service, string message, NotificationButton buttons)
        {
            return service.PromptUser(message, NotificationType.Question, buttons);
        }
    
        /// <summary>
        /// Shortcut to Warn
        /// </summary>
        public static void WarnUser(this IUserNotificationService service, string message)
        {
            // Warnings use NotificationType.Warning rather than Error, so they are shown as
            // notices.
            service.NotifyUser(message, NotificationType.Warning);
        }

        /// <summary>
        /// Shortcut to Warn
        /// </summary>
        public static PromptResult WarnUser(this IUserNotificationService service, string message, NotificationButton buttons)
        {
            return service.PromptUser(message, NotificationType.Warning, buttons);
        }
    }
}
