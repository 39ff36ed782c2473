/*
 * Gives the full text of an exception, preferring the ToString of its direct inner exception over
 * the outer one; null input yields null.
 */
using System;

namespace Cross.Extensions
{
    public static class ExceptionExtension
    {
        public static string GetExceptionText(this Exception ex)
        {
            if (ex == null)
            {
                return null;
            }

            if (ex.InnerException != null)
            {
                return ex.InnerException.ToString();
            }

            return ex.ToString();
        }
    }
}
