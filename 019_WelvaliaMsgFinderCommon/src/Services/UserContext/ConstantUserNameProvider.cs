/*
 * Supplies a user name that is fixed at construction and returned unchanged on every read.
 */
namespace Welvalia.MsgFinder.Common.Services.UserContext
{
    public class ConstantUserNameProvider : IUserNameProvider
    {
        public string UserName { get; }

        public ConstantUserNameProvider(string userName)
        {
            UserName = userName;
        }
    }
}
