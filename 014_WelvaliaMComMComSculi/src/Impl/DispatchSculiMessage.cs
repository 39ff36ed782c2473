using System;

namespace Welvalia.MCom.MComSculi.Impl
{
    /// <summary>
    /// Class for dispatching errors on MCOM layer to the interface layer (=Exception for SCULI).
    /// </summary>
    public class DispatchSculiMessage
    {
        private static DispatchSculiMessage _loggerContext = new DispatchSculiMessage();

        /// <summary>
        /// This overload looks only at the direct inner exception. The Exception overload unwraps
        /// to the base exception instead.
        /// </summary>
        public static void ThrowApplicationException(AggregateException exception, string source)
        {
            if (exception.InnerException is MComException)
            {
                var me = (MComException)exception.InnerException;
                // The host receives "code;group;subgroup;source" as one semicolon-separated
                // string. A semicolon inside source would add a field.
                throw new ApplicationException(string.Format("{0};{1};{2};{3}", me.Code, me.Group, me.Subgroup, source));
                
            }
            // Non-MCom errors keep only their message. The source text is dropped.
            throw new ApplicationException(exception.Message);
        }

        public static void ThrowApplicationException(Exception exception, string source)
        {
            // Transfer error in a string format
            // We cannot create complex datatypes in SCULI API. So errors must be readable in string form.
            if (exception.GetBaseException() is MComException)
            {
                var me = (MComException) exception.GetBaseException();
                throw new ApplicationException(string.Format("{0};{1};{2};{3}", me.Code, me.Group, me.Subgroup, source));
            }
            throw new ApplicationException(exception.Message);
        }

        /// <summary>
        /// Builds the exception without throwing it. A null exception yields one that carries only
        /// source.
        /// </summary>
        public static ApplicationException GetApplicationException(Exception exception, string source)
        {
            if (exception != null)
            {
                // Transfer error in a string format
                // We cannot create complex datatypes in SCULI API. So errors must be readable in string form.
                if (exception.GetBaseException() is MComException)
                {
                    var me = (MComException) exception.GetBaseException();
                    return new ApplicationException(string.Format("{0};{1};{2};{3}", me.Code, me.Group, me.Subgroup,source));
                }
                return new ApplicationException(exception.Message);
            }
            return new ApplicationException(source);
        }
    }
}
