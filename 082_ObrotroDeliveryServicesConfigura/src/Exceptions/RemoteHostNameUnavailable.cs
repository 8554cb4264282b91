namespace Obrotro.DeliveryServices.ConfigurationReplication.Exceptions
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Exception that is thrown when a hostname cannot be determined
    /// </summary>
    [Serializable]
    [SuppressMessage(
        "Microsoft.Design",
        "CA1032:ImplementStandardExceptionConstructors",
        Justification = "As this is being called from Win PS most of these standard exception constructors are not required")]
    public class RemoteHostNameUnavailable : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteHostNameUnavailable"/> class.
        /// </summary>
        public RemoteHostNameUnavailable()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteHostNameUnavailable"/> class.
        /// </summary>
        /// <param name="message">Exception message</param>
        public RemoteHostNameUnavailable(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteHostNameUnavailable"/> class.
        /// </summary>
        /// <param name="message">Exception message</param>
        /// <param name="innerException">Inner exception that occurred</param>
        public RemoteHostNameUnavailable(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
