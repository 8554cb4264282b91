/*
 * Exception that UserInfo.Parse throws when the username argument is null or empty. It adds
 * nothing beyond the standard message and inner-exception constructors.
 */
using System;

namespace Obrotro.DeliveryServices.Security.Authentication.Exceptions
{                    
    [Serializable]
    public class BlankUsernameException : Exception
    {
        public BlankUsernameException()
        {
        }

        public BlankUsernameException(string message) : base(message)
        {
        }

        public BlankUsernameException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
