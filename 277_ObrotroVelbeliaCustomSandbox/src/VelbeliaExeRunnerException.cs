using System;
using System.Security.Principal;
using System.Runtime.Serialization;
using Obrotro.Velbelia.Common;

namespace Obrotro.Velbelia.CustomSandbox
{
    /// <summary>
    /// Defines an exception that is a reflection of a certain exit code of a running process.
    /// </summary>
    [Serializable]
    public class VelbeliaExeRunnerException : VelbeliaException, ISerializable
    {
        /// <summary>
        /// The exception with a reference to the running process exit code.
        /// </summary>
        /// <param name="message">The message to be quoted.</param>
        public VelbeliaExeRunnerException(string message) : base(message){}

        /// <summary>
        /// The exception with a reference to the running process exit code and with the exception that
        /// indicates the reason for the failure.
        /// </summary>
        /// <param name="message">The message to be quoted.</param>
        /// <param name="inner">The exception to be quoted.</param>
        public VelbeliaExeRunnerException(string message, Exception inner) : base(message, inner){}

        /// <summary>
        /// Deserialization constructor.
        /// </summary>
        /// <param name="info">The data that is necessary to serialize or deserialize an object.</param>
        /// <param name="context">The source or destination and the context where the serialized stream 
        ///                       is to be stored. This can be null.</param>
        protected VelbeliaExeRunnerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
          // The exit code travels with the serialized exception, so an instance thrown inside
          // another application domain still carries it after crossing back.
          this.ProcessExitCode = info.GetInt32("ProcessExitCode");
        }

        /// <summary>
        /// Gets or sets the exit code of the process.
        /// </summary>
        public int ProcessExitCode {get; set;}

        /// <summary>
        /// Serialization method
        /// </summary>
        /// <param name="info">The data that is necessary to serialize or deserialize an object. </param>
        /// <param name="context">The source or destination and the context where the serialized stream 
        ///                       is to be stored. This can be null.</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Must use the same key that the deserialization constructor reads; a mismatch makes
            // deserialization throw instead of restoring the code.
            info.AddValue("ProcessExitCode", ProcessExitCode);
            // The base class adds the message and inner exception; skipping this call would lose
            // them in transit.
            base.GetObjectData(info, context);
        }
    }
}
