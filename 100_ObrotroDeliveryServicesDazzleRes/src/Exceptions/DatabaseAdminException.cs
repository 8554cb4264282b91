/*
 * Defines an exception type for database administration failures, with the standard set of
 * constructors.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.DazzleResources.Installer.Exceptions
{
    public class DatabaseAdminException : Exception
    {
        public DatabaseAdminException(string message) : base(message)
        {
        }

        public DatabaseAdminException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// The message is always an empty string, so the description of the failure lives only in
        /// the inner exception.
        /// </summary>
        public DatabaseAdminException(Exception innerException) : base(string.Empty, innerException)
        {
        }

        public DatabaseAdminException()
        {
        }

        /// <summary>
        /// This constructor rebuilds the exception from serialized data.
        /// </summary>
        protected DatabaseAdminException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
