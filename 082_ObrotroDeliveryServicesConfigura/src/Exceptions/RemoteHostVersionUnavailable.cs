namespace Obrotro.DeliveryServices.ConfigurationReplication.Exceptions
{
    using System;

    /// <summary>
    /// Exception that is thrown when the version information of the remote host cannot be found
    /// </summary>
    [Serializable]
    public class RemoteHostVersionUnavailable : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteHostVersionUnavailable"/> class.
        /// </summary>
        public RemoteHostVersionUnavailable()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteHostVersionUnavailable"/> class.
        /// </summary>
        /// <param name="message">Exception message</param>
        public RemoteHostVersionUnavailable(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteHostVersionUnavailable"/> class.
        /// </summary>
        /// <param name="message">Exception message</param>
        /// <param name="innerException">Inner exception that occurred</param>
        public RemoteHostVersionUnavailable(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
