/*
 * Defines an exception that carries a message and the exception that caused it.
 */
using System;

namespace Obrotro.DeliveryServices.SubscriptionsManagement.Commands
{
    public class DatabaseConnectionException : Exception
    {
        /// <summary>
        /// Both arguments pass unchanged to the base Exception constructor.
        /// </summary>
        public DatabaseConnectionException(string errorMsg, Exception innerException)
            : base(errorMsg, innerException)
        {
        }
    }
}
