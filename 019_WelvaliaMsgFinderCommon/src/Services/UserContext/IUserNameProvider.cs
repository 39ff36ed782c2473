namespace Welvalia.MsgFinder.Common.Services.UserContext
{
    /// <summary>
    /// Gets username for currently logged in user
    /// </summary>
    public interface IUserNameProvider
    {
        /// <summary>
        /// Returns user name for currently logged in user.
        /// </summary>
        string UserName { get; }
    }
}
