using System;
using System.Runtime.Serialization;
using Obrotro.Velbelia.Common;
namespace Obrotro.Velbelia.Core
{
    /// <summary>
    /// The serialization constructor keeps the exception usable across remoting boundaries.
    /// </summary>
    [Serializable]
    public class ExtensionException : VelbeliaException
    {
        public ExtensionException() { }

        public ExtensionException(string message) : base(message) { }

        public ExtensionException(string message, Exception inner) : base(message, inner) { }

        // A constructor is needed for serialization when an 
        // exception propagates from a remoting server to the client.  
        protected ExtensionException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
