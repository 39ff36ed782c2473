using System;
using System.Threading;
using System.Windows.Forms;
using Welvalia.Contracts.UserInterface;

namespace Welvalia.Pams.License.Client.NativeHelpers
{
    /// <summary>
    /// Notifies user through a (native) message box.
    /// </summary>
    public class MessageBoxBasedUserNotificationService : IUserNotificationService
    {
        /// <summary>
        /// Notifies user about specified message.
        /// </summary>
        /// <param name="title">Specifies the title of the message.</param>
        /// <param name="message">Specifies the text of the message.</param>
        /// <param name="type">Specifies the <seealso cref="NotificationType"/> of the message.</param>
        public void NotifyUser(string title, string message, NotificationType type)
        {
            // Posted rather than shown inline, so the box opens on the captured context's thread
            // and this call returns at once without waiting for the user.
            // SynchronizationContext.Current must be non-null when called.
            SynchronizationContext.Current.Post(x => PromptUser(title, message, type, NotificationButton.OK), null);
        }

        /// <summary>
        /// Notifies user about specified message.
        /// </summary>
        /// <param name="message">Specifies the text of the message.</param>
        /// <param name="type">Specifies the <seealso cref="NotificationType"/> of the message.</param>
        public void NotifyUser(string message, NotificationType type)
        {
            // Same as the titled overload: posting discards the PromptResult, so callers only get
            // a fire-and-forget notice.
            SynchronizationContext.Current.Post(x => PromptUser(message, type), null);
        }

        /// <summary>
        /// Notifies user that a native error occured.
        /// </summary>
        /// <param name="exception">The exception that occured.</param>
        /// <param name="message">Optional custom message for the user. This should contain a placeholder for exception message.</param>
        public void NotifyUserOfException(Exception exception, string message = null)
        {
            // Runs synchronously, unlike the other NotifyUser overloads. A non-empty message is
            // used as a format string, so "{0}" receives exception.Message; a null or empty
            // message shows exception.Message alone.
            PromptUser(string.IsNullOrEmpty(message) ? exception.Message : string.Format(message, exception.Message), NotificationType.Error);
        }

        /// <summary>
        /// Notifies user about specified message.
        /// </summary>
        /// <param name="title">Specifies the title of the message.</param>
        /// <param name="message">Specifies the text of the message.</param>
        /// <param name="type">Specifies the <seealso cref="NotificationType"/> of the message.</param>
        /// <param name="buttons">The set of buttons to show the user.</param>
        /// <returns>The prompt result.</returns>
        public PromptResult PromptUser(string title, string message, NotificationType type, NotificationButton buttons)
        {
            // Defaults to OK, so any NotificationButton value not listed below still shows a
            // single OK button.
            var messageBoxButtons = MessageBoxButtons.OK;
            switch (buttons)
            {
                case NotificationButton.OK:
                    messageBoxButtons = MessageBoxButtons.OK;
                    break;
                case NotificationButton.OKCancel:
                    messageBoxButtons = MessageBoxButtons.OKCancel;
                    break;
                case NotificationButton.YesNoCancel:
                    messageBoxButtons = MessageBoxButtons.YesNoCancel;
                    break;
                case NotificationButton.YesNo:
                    messageBoxButtons = MessageBoxButtons.YesNo;
                    break;
            }

            // Any DialogResult outside OK, Cancel, Yes and No leaves this as PromptResult.None.
            var promptResult = PromptResult.None;
            // The caption is the NotificationType name, not the title argument, and no icon is set
            // from the type.
            switch (MessageBox.Show(message, type.ToString(), messageBoxButtons))
            {
                case DialogResult.OK:
                    promptResult = PromptResult.OK;
                    break;
                case DialogResult.Cancel:
                    promptResult = PromptResult.Cancel;
                    break;
                case DialogResult.Yes:
                    promptResult = PromptResult.Yes;
                    break;
                case DialogResult.No:
                    promptResult = PromptResult.No;
                    break;
            }

            return promptResult;
        }

        /// <summary>
        /// Notifies user about specified message.
        /// </summary>
        /// <param name="message">Specifies the text of the message.</param>
        /// <param name="type">Specifies the <seealso cref="NotificationType"/> of the message.</param>
        /// <param name="buttons">The set of buttons to show the user.</param>
        /// <returns>The prompt result.</returns>
        public PromptResult PromptUser(string message, NotificationType type = NotificationType.Information, NotificationButton buttons = NotificationButton.OK)
        {
            // Passes an empty title.
            return this.PromptUser(string.Empty, message, type, buttons);
        }
    }
}
