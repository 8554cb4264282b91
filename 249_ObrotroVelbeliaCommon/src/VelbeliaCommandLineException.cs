using System;
using System.Runtime.Serialization;
using System.Text;

namespace Obrotro.Velbelia.Common
{
    /// <summary>
    /// The exception class used for command line errors in VELBELIA.
    /// </summary>
    [Serializable]
    public class VelbeliaCommandLineException : VelbeliaException
    {
        /// <summary>
        /// Default Empty Constructoe
        /// </summary>
        public VelbeliaCommandLineException()
        {
        }

        /// <summary>
        /// Constructor for a powerful exception class
        /// </summary>
        /// <param name="message">The message passed as the exception.</param>
        public VelbeliaCommandLineException(string message)
            : base(message)
        {
            // Writes its own Error entry while the object is constructed. The base constructor
            // taking a message also writes to the log.
            VelbeliaLog.Instance.Write(LogCategory.Error, "Thrown Exception = {0}", message);
        }

        /// <summary>
        /// Constructor for a powerful exception class
        /// </summary>
        /// <param name="message">The message passed as the exception.</param>
        /// <param name="inner">The inner-exception to reference.</param>
        public VelbeliaCommandLineException(string message, Exception inner)
            : base(message, inner)
        {

            // The entry includes the inner exception's ToString, stack trace included, so the
            // cause survives in the log.
            StringBuilder message2 = new StringBuilder();
            message2.AppendFormat("Thrown Exception = {0}", message);
            message2.AppendLine();
            message2.Append("Inner Exception:");
            message2.AppendLine();
            message2.Append(inner.ToString());

            // Message and inner details go out as one entry.
            VelbeliaLog.Instance.Write(LogCategory.Error, message2.ToString());
        }

        /// <summary>
        /// Serialization Constructor
        /// </summary>
        /// <param name="info">The serialization information.</param>
        /// <param name="context">The streaming context.</param>
        protected VelbeliaCommandLineException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

}
