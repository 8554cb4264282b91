/*
 * Defines exception types for credential, identity and domain checks; the disallowed-format and
 * bad-format exceptions derive from InvalidCredentialsFormatException, so one catch of that base
 * covers all four.
 */
using System;

namespace Obrotro.DeliveryServices.WING.Exceptions
{
    public class InvalidGroupSIDException : Exception
    {

    }

    public class InvalidUserSIDException : Exception
    {

    }

    public class InvalidCredentialsFormatException : Exception
    {
        public InvalidCredentialsFormatException()
            : base() { }

        public InvalidCredentialsFormatException(string message)
            : base(message) { }

        public InvalidCredentialsFormatException(string message, Exception inner)
            : base(message, inner) { }
    }

    /// <summary>
    /// Only the base type declares message constructors, so this and the other derived types here
    /// can be created only with no arguments.
    /// </summary>
    public class UPNCredentialsDisallowedException : InvalidCredentialsFormatException
    {

    }

    public class UDPCredentialsDisallowedException : InvalidCredentialsFormatException
    {

    }

    public class InvalidDomainException : Exception
    {

    }

    public class BlankUsernameException : Exception
    {

    }

    public class InvalidUDPFormatException : InvalidCredentialsFormatException
    {
    }

    public class InvalidUPNFormatException : InvalidCredentialsFormatException
    {
    }
}
