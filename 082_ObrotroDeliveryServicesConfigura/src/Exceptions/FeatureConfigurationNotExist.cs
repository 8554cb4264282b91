namespace Obrotro.DeliveryServices.ConfigurationReplication.Exceptions
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Exception that is thrown when the feature configuration cannot be found within the persisted service configuration
    /// </summary>
    [Serializable]
    public class FeatureConfigurationNotExist : Exception
    {
        /// <summary>
        /// Identifier used to retrieve the feature GUID from within the exception data collection
        /// </summary>
        private const string FeatureGuidKey = "FeatureGuid";

        /// <summary>
        /// Gets or sets the GUID of the feature associated with this exception
        /// </summary>
        public Guid FeatureId
        {
            get
            {
                string featureGuid = Data[FeatureGuidKey] as string;
                // A missing entry reads as Guid.Empty; a malformed stored string makes the getter
                // throw FormatException.
                return featureGuid == null ? System.Guid.Empty : new System.Guid(featureGuid);
            }

            set
            {
                // The GUID is kept as its string form; the getter relies on this round-tripping
                // through new Guid.
                Data[FeatureGuidKey] = value.ToString();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FeatureConfigurationNotExist"/> class.
        /// </summary>
        /// <param name="featureId">The feature Guid that contains the invalid file</param>
        public FeatureConfigurationNotExist(Guid featureId)
        {
            // The exception message is left at the base default when only the feature id is given.
            this.FeatureId = featureId;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FeatureConfigurationNotExist"/> class.
        /// </summary>
        /// <param name="featureId">The feature Guid that contains the invalid file</param>
        /// <param name="message">Exception message</param>
        /// <param name="innerException">Inner exception that occurred</param>
        public FeatureConfigurationNotExist(Guid featureId, string message, Exception innerException)
            : base(message, innerException)
        {
            // The id is written to Data after base construction, so it is carried with the
            // exception.
            this.FeatureId = featureId;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FeatureConfigurationNotExist"/> class.
        /// </summary>
        protected FeatureConfigurationNotExist(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FeatureConfigurationNotExist"/> class.
        /// </summary>
        public FeatureConfigurationNotExist()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FeatureConfigurationNotExist"/> class.
        /// </summary>
        /// <param name="message">Exception message</param>
        public FeatureConfigurationNotExist(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FeatureConfigurationNotExist"/> class.
        /// </summary>
        /// <param name="message">Exception message</param>
        /// <param name="innerException">Inner exception that occurred</param>
        public FeatureConfigurationNotExist(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
