namespace Obrotro.DeliveryServices.ConfigurationReplication.Exceptions
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Exception that is thrown when the path of a replicaiton file the the location is invalid e.g.
    /// trying to write a file that has a path outside of the designated application data folder
    /// </summary>
    [SuppressMessage(
        "Microsoft.Design",
        "CA1032:ImplementStandardExceptionConstructors",
        Justification = "As this is being called from Win PS most of these standard exception constructors are not required")]
    public class ReplicationFileInvalidLocation : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReplicationFileInvalidLocation"/> class.
        /// </summary>
        public ReplicationFileInvalidLocation()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReplicationFileInvalidLocation"/> class.
        /// </summary>
        /// <param name="message">Exception message</param>
        public ReplicationFileInvalidLocation(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReplicationFileInvalidLocation"/> class.
        /// </summary>
        /// <param name="message">Exception message</param>
        /// <param name="innerException">Inner exception that occurred</param>
        public ReplicationFileInvalidLocation(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
