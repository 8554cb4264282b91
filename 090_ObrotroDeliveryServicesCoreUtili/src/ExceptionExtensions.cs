using System;
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Get all nested exceptions of the given exception. Operator yield is used so that the caller can choose to stop
        /// the enumeration when it finds the nested exception it is looking for.
        /// </summary>
        /// <param name="exception">Exception instance</param>
        /// <param name="includeSelf">Whether to include the given exception itself. If true, the first exception this function returns is the given exception.</param>
        /// <returns>IEnumerable of all nested exceptions of the given exception</returns>
        public static IEnumerable<Exception> GetNestedExceptions(this Exception exception, bool includeSelf = false)
        {
            if (exception != null)
            {
                // With includeSelf false, an exception with no inner one yields an empty sequence;
                // a null exception also yields nothing.
                Exception nested = includeSelf ? exception : exception.InnerException;

                while (nested != null)
                {
                    yield return nested;

                    nested = nested.InnerException;
                }
            }
        }

        /// <summary>
        /// Search the nested exceptions for one of the requested exception type, required derived type is also OK.
        /// </summary>
        /// <typeparam name="TException">Type of the exception you want to find</typeparam>
        /// <param name="exception">Exception instance</param>
        /// <param name="includeSelf">Whether to include the given exception itself. If true, the first exception to test is the given exception.</param>
        /// <returns>The nested exception instance with the given type, null if not found</returns>
        public static TException GetNestedExceptionOfType<TException>(this Exception exception, bool includeSelf = false)
            where TException : class
        {
            // Lazy enumeration stops at the first match, so the chain is walked only as far as
            // needed. Returns null when nothing matches.
            return (from nested in exception.GetNestedExceptions(includeSelf).OfType<TException>() select nested).FirstOrDefault();
        }
    }
}
