/*
 * Internal serializable exception with no state of its own, usable only inside this assembly.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace Obrotro.GroupPolicy.PowerShellProvider
{
    [Serializable]
    [SuppressMessage("Microsoft.Design", "CA1064:ExceptionsShouldBePublic")]
    internal class UserBreakException : Exception
    {
        public UserBreakException()
        {
        }

        /// <summary>
        /// Deserialization constructor that the Serializable attribute relies on; it restores only
        /// base Exception state.
        /// </summary>
        protected UserBreakException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
