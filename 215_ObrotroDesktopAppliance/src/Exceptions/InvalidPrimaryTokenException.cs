/*
 * Signals a rejected primary token; the reason-taking constructor wraps the reason in parentheses
 * after the fixed message.
 */
using System;


namespace Obrotro.DesktopAppliance.Exceptions
{
    public class InvalidPrimaryTokenException : Exception
    {

        public InvalidPrimaryTokenException()
            : base("The primary token is invalid")
        {
        }

        public InvalidPrimaryTokenException(string reason)
            : base("The primary token is invalid (" + reason + ")")
        {
        }
    }
}
