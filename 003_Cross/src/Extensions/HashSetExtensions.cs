/*
 * Moves up to number elements out of a set into a new set, in the set's enumeration order; zero or
 * a negative number moves nothing.
 */
using System.Collections.Generic;
using System.Linq;

namespace Cross.Extensions
{
    public static class HashSetExtensions
    {
      public static HashSet<T> TakeAndRemove<T>(this HashSet<T> collection, int number)
        {
            var result = new HashSet<T>(collection.Take(number));
            collection.RemoveWhere(e => result.Contains(e));
            return result;
        }
    }
}
