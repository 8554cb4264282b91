namespace Obrotro.DeliveryServices.ConfigurationReplication.Exceptions
{
    using System;

    /// <summary>
    /// Exception that is thrown when updating a specific server configuration
    /// </summary>
    [Serializable]
    public class ServerUpdateConfigurationException : Exception
    {
        /// <summary>
        /// Identifier used to retrieve the URI of the remote host from within the exception data collection
        /// </summary>
        private const string RemoteEndpointKey = "RemoteEndpoint";

        /// <summary>
        /// Gets or sets the URI of remote host
        /// </summary>
        public string RemoteEndpoint
        {
            get
            {
                // A missing entry or a non-string value yields null, so a null endpoint means none
                // was supplied.
                var endpoint = Data[RemoteEndpointKey] as string;
                return endpoint;
            }

            set
            {
                // The endpoint is held as a string in Data, not as a Uri; no format is checked
                // when it is set.
                Data[RemoteEndpointKey] = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServerUpdateConfigurationException"/> class.
        /// </summary>
        public ServerUpdateConfigurationException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServerUpdateConfigurationException"/> class.
        /// </summary>
        /// <param name="remoteEndpoint">Remote host URI for the exception</param>
        /// <param name="message">Exception message</param>
        /// <param name="innerException">Inner exception that occurred</param>
        public ServerUpdateConfigurationException(string remoteEndpoint, string message, Exception innerException)
            : base(message, innerException)
        {
            // Set after base initialisation so the endpoint is recorded next to the message and
            // inner exception.
            RemoteEndpoint = remoteEndpoint;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServerUpdateConfigurationException"/> class.
        /// </summary>
        /// <param name="remoteEndpoint">Remote host URI for the exception</param>
        /// <param name="message">Exception message</param>
        public ServerUpdateConfigurationException(string remoteEndpoint, string message)
            : base(message)
        {
            // The constructors that take only a message never set this entry, and the property
            // then reads null.
            RemoteEndpoint = remoteEndpoint;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServerUpdateConfigurationException"/> class.
        /// </summary>
        /// <param name="message">Exception message</param>
        public ServerUpdateConfigurationException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServerUpdateConfigurationException"/> class.
        /// </summary>
        /// <param name="message">Exception message</param>
        /// <param name="innerException">Inner exception that occurred</param>
        public ServerUpdateConfigurationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
