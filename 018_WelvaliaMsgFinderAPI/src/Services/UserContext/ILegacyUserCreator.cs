/*
 * Contract that asynchronously creates or updates a TUser from names, short name, email and a
 * Permission array, and returns a TUser.
 */
using System.Threading.Tasks;
using Welvalia.MsgFinder.Common.Model.Entities;
using Welvalia.MsgFinder.Common.Constants;

namespace Welvalia.MsgFinder.API.Services.UserContext
{
    public interface ILegacyUserCreator
    {
        Task<TUser> CreateOrUpdateUser(string userName, string firstName, string lastName, string shortName, string email, Permission[] permissions);
    }
}
