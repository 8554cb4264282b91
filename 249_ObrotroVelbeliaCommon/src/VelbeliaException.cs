using System;
using System.Runtime.Serialization;
using System.Text;

namespace Obrotro.Velbelia.Common
{
    /// <summary>
    /// The Custom Exception class used throughout VELBELIA.
    /// </summary>
    [Serializable]
    public class VelbeliaException : Exception
    {
        /// <summary>
        /// Default Empty Constructoe
        /// </summary>
        public VelbeliaException()
        {
        }

        /// <summary>
        /// Constructor for a powerful exception class
        /// </summary>
        /// <param name="message">The message passed as the exception.</param>
        public VelbeliaException(string message)
            : base(message)
        {
            // Every exception built with a message is written to the log under Error while it is
            // being constructed, before any handler sees it. A null message formats as an empty
            // value.
            VelbeliaLog.Instance.Write(LogCategory.Error, "Thrown Exception = {0}", message);
        }

        /// <summary>
        /// Constructor for a powerful exception class
        /// </summary>
        /// <param name="message">The message passed as the exception.</param>
        /// <param name="inner">The inner-exception to reference.</param>
        public VelbeliaException(string message, Exception inner)
            : base(message, inner)
        {

            // The entry carries the inner exception's full ToString, stack trace included, so the
            // original failure can be read from the log even if this exception is caught and
            // dropped.
            StringBuilder message2 = new StringBuilder();
            message2.AppendFormat("Thrown Exception = {0}", message);
            message2.AppendLine();
            message2.Append("Inner Exception:");
            message2.AppendLine();
            message2.Append(inner.ToString());

            // Message and inner details go out as one entry so they stay together in the file.
            VelbeliaLog.Instance.Write(LogCategory.Error, message2.ToString());
        }

        /// <summary>
        /// Serialization Constructor
        /// </summary>
        /// <param name="info">The serialization information.</param>
        /// <param name="context">The streaming context.</param>
        protected VelbeliaException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

}
