/*
 * Exception raised when a Windows group name or SID cannot be resolved. The offending value is
 * kept in the exception's Data dictionary under a fixed key rather than in a field, so the base
 * Exception stores it.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Security.Authorization.Exceptions
{
    /// <summary>
    /// Exception thrown when a Windows group could not be found on the local system.
    /// </summary>
    [Serializable]
    public class MissingWindowsGroupException : Exception
    {
        private const string MissingGroupNameKey = "group";

        /// <summary>
        /// Gets the missing Windows group name.
        /// </summary>
        public string MissingGroup
        {
            // Returns null when no group was recorded, as with the standard constructors.
            get { return Data[MissingGroupNameKey] as string; }

            set { Data[MissingGroupNameKey] = value; }
        }

        /// <summary>
        /// Chains to the message-and-inner constructor, then records the group.
        /// </summary>
        public MissingWindowsGroupException(string message, string missingGroup, Exception innerException)
            : this(message, innerException)
        {
            MissingGroup = missingGroup;
        }

        #region Standard Constructors

        protected MissingWindowsGroupException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public MissingWindowsGroupException()
        {
        }

        public MissingWindowsGroupException(string message)
            : base(message)
        {
        }

        public MissingWindowsGroupException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        #endregion

    }
}
