using System;
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.PnaProtocol.Authentication
{
    /// <summary>
    /// User authentication exceptions
    /// </summary>
    public class PnaAuthenticationException : Exception
    { 
        private const string LogMessageKey = "LogMessage";
        private const string LogMessageArgumentsKey = "LogMessageArguments";

        /// <summary>
        /// Initializes a new instance of the PnaAuthenticationException class.
        /// </summary>
        /// <param name="msg">Error ID</param>
        public PnaAuthenticationException(string msg)
            : base(msg)
        {
            // The message doubles as the error ID sent to the client. It should be one of the
            // PnaAuthenticationLogic constants for the client to recognise it.
            this.ErrorId = msg;
        }

        /// <summary>
        /// Initializes a new instance of the PnaAuthenticationException class.
        /// </summary>
        /// <param name="msg">Error ID</param>
        /// <param name="inner">Inner exception</param>
        public PnaAuthenticationException(string msg, Exception inner)
            : base(msg, inner)
        {
            this.ErrorId = msg;
        }

        /// <summary>
        /// Gets the error ID
        /// </summary>
        public string ErrorId { get; private set; }

        /// <summary>
        /// Stored in Exception.Data so it travels with the exception. Setting it also traces the
        /// text.
        /// </summary>
        public string LogMessage
        {
            get
            {
                return this.Data[LogMessageKey] as string;
            }

            set
            {
                this.Data[LogMessageKey] = value;
                TraceHelper.Tracer.WriteError("PnaAuthenticationException: log message: {0}", value);
            }
        }

        public object[] LogMessageArguments
        {
            get
            {
                return this.Data[LogMessageArgumentsKey] as object[];
            }

            // LogMessage must be set first, because string.Format throws on a null format. The
            // number of arguments must cover the placeholders in LogMessage, or FormatException is
            // thrown.
            set
            {
                this.Data[LogMessageArgumentsKey] = value;
                TraceHelper.Tracer.WriteError(
                    "PnaAuthenticationException: log message: {0}",
                    string.Format(LogMessage, value));
            }
        }
    }
}
