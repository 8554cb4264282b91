namespace Obrotro.DeliveryServices.ConfigurationReplication.Exceptions
{
    using System;

    /// <summary>
    /// Exception that is thrown when a thumbprint for a cluster member cannot be found within FBCA
    /// </summary>
    [Serializable]
    public class ClusterMemberThumbprintNotFound : Exception
    {
        /// <summary>
        /// Identifier used to retrieve the cluster hostname from within the exception data collection
        /// </summary>
        private const string ClusterHostnameKey = "ClusterMemberHostname";

        /// <summary>
        /// Gets or sets the hostname of the invalid cluster member
        /// </summary>
        public string ClusterMemberHostname
        {
            get
            {
                // Missing or non-string entries give null; callers must allow for a null hostname.
                var hostname = Data[ClusterHostnameKey] as string;
                return hostname;
            }

            set
            {
                // Stored under the same key name that ClusterMemberNotExist uses, so both report
                // the hostname under one Data entry name.
                Data[ClusterHostnameKey] = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClusterMemberThumbprintNotFound"/> class.
        /// </summary>
        public ClusterMemberThumbprintNotFound()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClusterMemberThumbprintNotFound"/> class.
        /// </summary>
        /// <param name="hostname">Hostname of the invalid cluster member</param>
        /// <param name="message">Exception message</param>
        /// <param name="innerException">Inner exception that occurred</param>
        public ClusterMemberThumbprintNotFound(string hostname, string message, Exception innerException)
            : base(message, innerException)
        {
            // The hostname is kept in Data so it is carried along when the exception is rethrown
            // or logged.
            ClusterMemberHostname = hostname;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClusterMemberThumbprintNotFound"/> class.
        /// </summary>
        /// <param name="hostname">Hostname of the invalid cluster member</param>
        /// <param name="message">Exception message</param>
        public ClusterMemberThumbprintNotFound(string hostname, string message)
            : base(message)
        {
            // Only constructors taking a hostname fill this entry; the others leave the getter
            // returning null.
            ClusterMemberHostname = hostname;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClusterMemberThumbprintNotFound"/> class.
        /// </summary>
        /// <param name="message">Exception message</param>
        public ClusterMemberThumbprintNotFound(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClusterMemberThumbprintNotFound"/> class.
        /// </summary>
        /// <param name="message">Exception message</param>
        /// <param name="innerException">Inner exception that occurred</param>
        public ClusterMemberThumbprintNotFound(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
