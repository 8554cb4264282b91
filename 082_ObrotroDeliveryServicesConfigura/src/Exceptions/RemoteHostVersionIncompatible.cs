namespace Obrotro.DeliveryServices.ConfigurationReplication.Exceptions
{
    using System;

    /// <summary>
    /// Exception that is thrown when the version of the remote host is incompatible with the local host
    /// </summary>
    [Serializable]
    public class RemoteHostVersionIncompatible : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteHostVersionIncompatible"/> class.
        /// </summary>
        public RemoteHostVersionIncompatible()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteHostVersionIncompatible"/> class.
        /// </summary>
        /// <param name="message">Exception message</param>
        public RemoteHostVersionIncompatible(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteHostVersionIncompatible"/> class.
        /// </summary>
        /// <param name="message">Exception message</param>
        /// <param name="innerException">Inner exception that occurred</param>
        public RemoteHostVersionIncompatible(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
