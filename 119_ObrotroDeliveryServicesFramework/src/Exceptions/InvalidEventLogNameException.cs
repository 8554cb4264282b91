using System;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Exceptions
{
    /// <summary>
    /// An exception used for when the log name passed
    /// does not match the log name assigned to the event source name...
    /// </summary>
    [Serializable]
    public class InvalidEventLogNameException : Exception
    {
        /// <summary>
        /// The key to get the source name given out of the data dictionary
        /// </summary>
        private const string SOURCE_NAME_KEY = "ExistingSourceName";

        /// <summary>
        /// The data key to get the existing log name the source is assigned to out of the data dictionary
        /// </summary>
        private const string LOG_NAME_KEY = "ExistingLogName";

        /// <summary>
        /// The data key to get the log name passed to the step out of the data dictionary
        /// </summary>
        private const string GIVEN_LOG_NAME_KEY = "GivenLogName";

        #region Properties
        public string ExistingSourceName
        {
            get { return Data[SOURCE_NAME_KEY] as string; }
            set { Data[SOURCE_NAME_KEY] = value; }
        }

        public string ExistingLogName
        {
            get { return Data[LOG_NAME_KEY] as string; }
            set { Data[LOG_NAME_KEY] = value; }
        }

        public string GivenLogName
        {
            get { return Data[GIVEN_LOG_NAME_KEY] as string; }
            set { Data[GIVEN_LOG_NAME_KEY] = value; }
        }
        #endregion Properties
        /// <summary>
        /// These three values are stored in Exception.Data; the message stays the default one.
        /// </summary>
        public InvalidEventLogNameException(string existingSourceName, string existingLogName, string givenLogName)
        {
            this.ExistingSourceName = existingSourceName;
            this.ExistingLogName = existingLogName;
            this.GivenLogName = givenLogName;
        }

        #region constructors
        public InvalidEventLogNameException() { }

        public InvalidEventLogNameException(string message) : base(message) { }

        public InvalidEventLogNameException(string message, Exception innerException) : base(message, innerException) { }

        protected InvalidEventLogNameException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }

        #endregion constructors
    }
}
