using System;
using System.Linq;

namespace Welvalia.MsgFinder.API.Utility
{
    public static class TypeExtensions
    {
        /// <summary>
        /// Name of the type with its generic arguments in brackets, e.g. "List[String]"; fully
        /// qualified with namespaces when <paramref name="fullyQualified"/> is set.
        /// </summary>
        public static string FriendlyId(this Type type, bool fullyQualified)
        {
            var name = fullyQualified ? type.FullName ?? type.Name : type.Name;
            if (!type.IsGenericType)
                return name;

            var arguments = type.GetGenericArguments().Select(argument => argument.FriendlyId(fullyQualified));
            return $"{name.Split('`')[0]}[{string.Join(",", arguments)}]";
        }
    }
}
