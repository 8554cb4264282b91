using System;
using System.Diagnostics;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources
{
    /// <summary>
    /// Exception for PNA resources
    /// </summary>
    public class PnaResourcesException : Exception
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="msg"></param>
        public PnaResourcesException(string msg)
            : base(msg)
        {
            // Every instance is traced when it is built, so an error id shows up in the trace even
            // when a caller catches and rethrows it.
            this.Initialize();
        }


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="inner"></param>
        public PnaResourcesException(string msg, Exception inner)
            : base(msg, inner)
        {
            // The inner exception is kept for diagnosis, but the error id sent to the client still
            // comes only from the message.
            this.Initialize();
        }

        /// <summary>
        /// Gets the error id.
        /// </summary>
        /// <value>
        /// The error id.
        /// </value>
        public string ErrorId
        {
            get
            {
                // The message is the protocol error id itself, such as a PnaErrorIds value, and
                // not text meant for people, so callers must pass an id.
                return this.Message;
            }
        }

        private void Initialize()
        {
            // Trace
            TraceHelper.Tracer.WriteError("PnaResourcesException: {0}", this.Message);
            // Starts empty so callers can add response headers without a null check.
            this.AdditionalHeaders = new Dictionary<string, string>();
        }

        /// <summary>
        /// Gets the additional headers.
        /// </summary>
        /// <value>
        /// The additional headers.
        /// </value>
        public IDictionary<string, string> AdditionalHeaders { get; private set; }
    }
}
