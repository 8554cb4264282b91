namespace Obrotro.DeliveryServices.ConfigurationReplication.Exceptions
{
    using System;

    /// <summary>
    /// Exception that is thrown when the hostname of the machine is not contained within the cluster member host collection
    /// </summary>
    [Serializable]
    public class ClusterMemberNotExist : Exception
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
                // Reads from Data rather than a field; a missing entry or a non-string value comes
                // back as null instead of throwing.
                var hostname = Data[ClusterHostnameKey] as string;
                return hostname;
            }

            set
            {
                // Writing through Data means the hostname shows up wherever the exception's Data
                // collection is logged or inspected.
                Data[ClusterHostnameKey] = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClusterMemberNotExist"/> class.
        /// </summary>
        public ClusterMemberNotExist()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClusterMemberNotExist"/> class.
        /// </summary>
        /// <param name="hostname">Hostname of the invalid cluster member</param>
        /// <param name="message">Exception message</param>
        /// <param name="innerException">Inner exception that occurred</param>
        public ClusterMemberNotExist(string hostname, string message, Exception innerException)
            : base(message, innerException)
        {
            // Stored after the base constructor runs, so Data already exists when the hostname is
            // written.
            ClusterMemberHostname = hostname;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClusterMemberNotExist"/> class.
        /// </summary>
        /// <param name="hostname">Hostname of the invalid cluster member</param>
        /// <param name="message">Exception message</param>
        public ClusterMemberNotExist(string hostname, string message)
            : base(message)
        {
            // The message-only constructors leave this entry unset, so the getter returns null for
            // them.
            ClusterMemberHostname = hostname;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClusterMemberNotExist"/> class.
        /// </summary>
        /// <param name="message">Exception message</param>
        public ClusterMemberNotExist(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClusterMemberNotExist"/> class.
        /// </summary>
        /// <param name="message">Exception message</param>
        /// <param name="innerException">Inner exception that occurred</param>
        public ClusterMemberNotExist(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
