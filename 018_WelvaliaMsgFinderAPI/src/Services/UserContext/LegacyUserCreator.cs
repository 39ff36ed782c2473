/*
 * Creates or refreshes a user record keyed by directory name from login data, then brings the
 * user's direct permissions in line with the permission codes given at login. The user is loaded
 * with its direct permissions, roles and role permissions. A user not found is added to the
 * context, and its profile fields are then overwritten. Permission codes not yet in the database
 * become new permission rows named after their code. Everything is saved in a single
 * SaveChangesAsync at the end, so new permissions are stored together with the user changes.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Data.Entity;
using Welvalia.MsgFinder.Common.Model.Entities;

namespace Welvalia.MsgFinder.API.Services.UserContext
{
    public class LegacyUserCreator : ILegacyUserCreator
    {
        /// <summary>
        /// Written to ModifiedBy on each user saved here and on each permission row created here.
        /// </summary>
        public const string ModifiedByValue = "Login URL";
        public ILiMsgContext Context { get; }

        public LegacyUserCreator(ILiMsgContext context)
        {
            Context = context;
        }

        public async Task<TUser> CreateOrUpdateUser(string userName, string firstName, string lastName, string shortName, string email, Common.Constants.Permission[] permissions)
        {
            // Permissions must be loaded eagerly so the permission comparison sees the stored set;
            // SingleOrDefaultAsync throws if two users share the name.
            var user = await Context.Users.Include(_ => _.Permissions).Include(_ => _.Roles).Include(_ => _.Roles.Select(__ => __.Permissions)).SingleOrDefaultAsync(_ => _.AdName == userName);
            if (user == null)
            {
                user = Context.Users.Add(new TUser {AdName = userName});
            }
            user.FirstName = firstName;
            user.LastName = lastName;
            user.ShortName = shortName;
            user.Email = email;
            user.ModifiedBy = ModifiedByValue;
            // Permission enum values are stored by their name as the permission code.
            UpdatePermissionsForSecuredEntities(user, permissions.Select(a => a.ToString()).ToArray());
            await Context.SaveChangesAsync();
            return user;
        }

        private void UpdatePermissionsForSecuredEntities(TUser user, string[] loginPermissionCodes)
        {
            // Codes the user lacks are added, and permanent permissions survive even when the
            // login no longer grants them. Example: stored {A, B permanent, C}, login {A, D} gives
            // add D, remove C, keep B.
            var newPermissions = loginPermissionCodes.Except(user.Permissions.Select(a => a.Code)).Select(GetOrCreatePermission).ToList();
            var removedPermissions = user.Permissions.Where(userPermission => !userPermission.IsPermanent).Where(permission => !loginPermissionCodes.Contains(permission.Code)).ToList();
            // Both lists are built with ToList before user.Permissions is changed, so the queries
            // are not enumerated over a collection being modified.
            foreach (TPermission permission in newPermissions)
            {
                user.Permissions.Add(permission);
            }
            foreach (TPermission permission in removedPermissions)
            {
                user.Permissions.Remove(permission);
            }
        }

        private TPermission GetOrCreatePermission(string newPermissionCode)
        {
            // Except has already made the codes distinct, so one call never creates the same code
            // twice.
            var permission = Context.Permissions.SingleOrDefault(_ => _.Code == newPermissionCode);
            if (permission == null)
            {
                permission = Context.Permissions.Add(new TPermission
                {
                    Code = newPermissionCode,
                    Name = newPermissionCode,
                    ModifiedBy = ModifiedByValue
                });
            }
            return permission;
        }
    }
}
