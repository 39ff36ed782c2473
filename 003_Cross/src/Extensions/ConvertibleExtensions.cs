/*
 * Generic wrapper over Convert.ChangeType that casts the boxed result to T, so any exception from
 * Convert passes through unchanged.
 */
namespace Cross.Extensions
{
    using System;

    using Interfaces;

    /// generic wrapper of Convert.ChangeType
    public static class ConvertibleExtensions
    {
        public static T ChangeType<T>(this object obj)
        {
            return (T)Convert.ChangeType(obj, typeof(T));
        }
    }
}
