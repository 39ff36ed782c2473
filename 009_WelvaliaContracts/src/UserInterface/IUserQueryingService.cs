namespace Welvalia.Contracts.UserInterface
{
    /// <summary>
    /// An interface that handles querying functionality when we want the user to supply an input.
    /// Something akin to a ComboBox, but set up as a Dialog with typically OK/Cancel buttons.
    /// </summary>
    public interface IUserQueryingService
    {
        /// <summary>
        /// Gets text from the user, where the user can select from the various items.
        /// </summary>
        /// <param name="title">The header or title of the dialog box.</param>
        /// <param name="message">The message/question informing the user as to what they should do.</param>
        /// <param name="input">The input value that has identical form as what we are trying to get from the user.</param>
        /// <returns>The user's text, typically a name that already exists in the database, else returns <c>null</c>.</returns>
        string GetTextFromUser(string title, string message, string input);

        /// <summary>
        /// Gets text from the user, where the user can select from the various items.
        /// </summary>
        /// <param name="message">The message/question informing the user as to what they should do.</param>
        /// <param name="input">The input value that has identical form as what we are trying to get from the user.</param>
        /// <returns>The user's text, typically a name that already exists in the database, else returns <c>null</c>.</returns>
        string GetTextFromUser(string message, string input);
    }
}
