using Welvalia.MsgFinder.Common.Constants;
using Welvalia.MsgFinder.Common.Services.UserContext;

namespace Welvalia.MsgFinder.API.Services.UserContext
{
    public interface IUserContextService: IUserNameProvider
    {
        /// <summary>
        /// Returns the <see cref="Permission"/>s of the current SessionUser.
        /// </summary>
        Permission[] Permissions { get; }
        
        /// <summary>
        /// Nullable: null means no tip type level is set for the current user.
        /// </summary>
        int? PermittedTipTypeLevel { get; }
    }
}
