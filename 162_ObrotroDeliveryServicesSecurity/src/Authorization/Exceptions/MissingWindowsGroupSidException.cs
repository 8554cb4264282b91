/*
 * Exception raised when a SID string is malformed or maps to no account. The SID is kept in the
 * exception's Data dictionary under its own key, and two constructors record it, with or without
 * an inner exception.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Security.Authorization.Exceptions
{
    /// <summary>
    /// Exception thrown when a Windows group corresponding to a SID could not be found on the local system.
    /// </summary>
    [Serializable]
    public class MissingWindowsGroupSidException : Exception
    {
        private const string MissingGroupSidKey = "groupSid";

        /// <summary>
        /// Gets the missing Windows group SID.
        /// </summary>
        public string MissingGroupSid
        {
            // Null when no SID was recorded.
            get { return Data[MissingGroupSidKey] as string; }

            set { Data[MissingGroupSidKey] = value; }
        }

        public MissingWindowsGroupSidException(string message, string missingGroupSid, Exception innerException)
            : this(message, innerException)
        {
            MissingGroupSid = missingGroupSid;
        }
        /// <summary>
        /// Same as the three-argument constructor, but without an inner exception.
        /// </summary>
        public MissingWindowsGroupSidException(string message, string missingGroupSid)
            : this(message)
        {
            MissingGroupSid = missingGroupSid;
        }

        #region Standard Constructors

        /// <summary>
        /// Used when deserialising. The recorded SID comes back through the base Data dictionary.
        /// </summary>
        protected MissingWindowsGroupSidException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public MissingWindowsGroupSidException()
        {
        }

        public MissingWindowsGroupSidException(string message)
            : base(message)
        {
        }

        public MissingWindowsGroupSidException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        #endregion

    }
}
