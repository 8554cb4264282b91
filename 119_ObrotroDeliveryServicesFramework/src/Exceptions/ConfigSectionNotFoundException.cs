/*
 * Exception raised when a configuration section cannot be found. It carries the section name and
 * type in the exception's Data dictionary rather than in fields.
 */
using System;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Exceptions
{
    /// <summary>
    /// An exception class for use when a configuration section cannot be found for scripting
    /// </summary>
    [Serializable]
    public class ConfigSectionNotFoundException : Exception
    {
        private const string SECTION_NAME_KEY = "SectionName";
        private const string SECTION_TYPE_KEY = "SectionType";

        /// <summary>
        /// Reads back through Data with an as cast, so it returns null when the value was never set
        /// or is not a string; the same holds for SectionType.
        /// </summary>
        public string SectionName
        {
            get { return Data[SECTION_NAME_KEY] as string; }
            set { Data[SECTION_NAME_KEY] = value; }
        }

        public string SectionType
        {
            get { return Data[SECTION_TYPE_KEY] as string; }
            set { Data[SECTION_TYPE_KEY] = value; }
        }
        #region constructors
        public ConfigSectionNotFoundException() { }
        public ConfigSectionNotFoundException(string message) : base(message) { }
        public ConfigSectionNotFoundException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Serialization constructor that hands the stored state to the base Exception.
        /// </summary>
        protected ConfigSectionNotFoundException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }
        #endregion constructors

    }
}
