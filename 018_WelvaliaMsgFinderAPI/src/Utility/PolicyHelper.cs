using Microsoft.AspNetCore.Authorization;
using Welvalia.MsgFinder.API.Authorization;
using Welvalia.MsgFinder.Common.Constants;

namespace Welvalia.MsgFinder.API.Utility
{
    public static class PolicyHelper
    {
        /// <summary>
        /// Adds policies to <paramref name="options"/> with policy names and contents of <paramref name="permissions"/>.
        /// </summary>
        public static void AddPermissionPolicies(AuthorizationOptions options, params Permission[] permissions)
        {
            // An empty array adds no policies. The same permission given twice would register the
            // same policy name twice.
            foreach (var permission in permissions)
            {
                AddSinglePermissionPolicy(permission, options);
            }
        }

        /// <summary>
        /// Adds a policy to <paramref name="options"/> for the permission <paramref name="permission"/>.
        /// The name of the policy is equal to the name of the permission.
        /// </summary>
        public static void AddSinglePermissionPolicy(Permission permission, AuthorizationOptions options)
        {
            // The policy name is the enum member name, so renaming a permission renames its
            // policy.
            options.AddPolicy(permission.ToString(), policy => policy.Requirements.Add(new PermissionRequirement(permission)));
        }
    }
}
