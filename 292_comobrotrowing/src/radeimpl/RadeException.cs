/*
 * Carries an error id for the client alongside the usual exception message; the id is kept as
 * given and read back through getErrorId.
 */
using System;

namespace com.obrotro.wing.radeimpl
{
    class RadeException : System.Exception
    {
        /// <summary>
        /// The error id to be sent to client.
        /// </summary>
        private String errorId;

        /// <summary>
        /// With no description, the base message is the default Exception text.
        /// </summary>
        public RadeException(String errorId)
        {
            this.errorId = errorId;
        }

        public RadeException(String errorId, String description)
            : base(description)
        {
            this.errorId = errorId;
        }

        public String getErrorId()
        {
            return errorId;
        }
    }
}
