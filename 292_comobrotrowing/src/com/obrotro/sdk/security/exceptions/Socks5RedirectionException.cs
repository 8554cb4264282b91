/*
 * Reports a SOCKS5 failure that involves a redirection target. It keeps the target host string and
 * port beside the error code from the base class. The localised message uses one of two templates,
 * chosen by whether the code says the ruleset prohibits the redirection.
 */
using System;

using com.obrotro.sdk.security.socks;

namespace com.obrotro.sdk.security.exceptions
{
    public class Socks5RedirectionException : Socks5Exception
    {
        private readonly string destinationUrl;
        private readonly int destinationPort;

        public Socks5RedirectionException(String destinationUrl, int destinationPort, int errorNumber)
            : base(errorNumber)
        {
            this.destinationUrl = destinationUrl;
            this.destinationPort = destinationPort;
        }

        public String getDestinationUrl()
        {
            return destinationUrl;
        }

        public int getDestinationPort()
        {
            return destinationPort;
        }

        /// <summary>
        /// True only when the code equals RULESET_PROHIBITS (2).
        /// </summary>
        public bool isPolicyViolation()
        {
            return getError() == Socks5Exception.RULESET_PROHIBITS;
        }

        /// <summary>
        /// Any code other than 2 gets the plain redirection message, and code 2 gets the policy
        /// message. Both take the URL and the port.
        /// </summary>
        public override String getLocalizedMessage()
        {
            if (!isPolicyViolation())
            {
                return Socks5Localiser.GetSocks5FailedRedirectionMessage(getDestinationUrl(), getDestinationPort());
            }
            return Socks5Localiser.GetSocks5FailedRedirectionPolicyMessage(getDestinationUrl(), getDestinationPort());
        }
    }
}
