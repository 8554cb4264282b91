namespace Obrotro.DeliveryServices.ConfigurationReplication.Exceptions
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Exception that is thrown when a score configuration cannot be found for a feature class
    /// </summary>
    [Serializable]
    public class ClassConfigurationUnavailable : Exception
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
                // new Guid throws FormatException if the stored string is not a valid GUID; a
                // missing entry gives Guid.Empty.
                return featureGuid == null ? System.Guid.Empty : new System.Guid(featureGuid);
            }

            set
            {
                // Stored as a string so Data holds a simple serializable value, and the getter
                // parses it back.
                Data[FeatureGuidKey] = value.ToString();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClassConfigurationUnavailable"/> class.
        /// </summary>
        /// <param name="featureId">The feature Guid that contains the invalid file</param>
        public ClassConfigurationUnavailable(Guid featureId)
        {
           // This constructor passes no message, so the base class supplies its default text.
           this.FeatureId = featureId;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClassConfigurationUnavailable"/> class.
        /// </summary>
        /// <param name="featureId">The feature Guid that contains the invalid file</param>
        /// <param name="message">Exception message</param>
        /// <param name="innerException">Inner exception that occurred</param>
        public ClassConfigurationUnavailable(Guid featureId, string message, Exception innerException)
            : base(message, innerException)
        {
            // The feature id is set after the base constructor so it sits in Data with the
            // message.
            this.FeatureId = featureId;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClassConfigurationUnavailable"/> class.
        /// </summary>
        protected ClassConfigurationUnavailable(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClassConfigurationUnavailable"/> class.
        /// </summary>
        public ClassConfigurationUnavailable()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClassConfigurationUnavailable"/> class.
        /// </summary>
        /// <param name="message">Exception message</param>
        public ClassConfigurationUnavailable(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClassConfigurationUnavailable"/> class.
        /// </summary>
        /// <param name="message">Exception message</param>
        /// <param name="innerException">Inner exception that occurred</param>
        public ClassConfigurationUnavailable(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
