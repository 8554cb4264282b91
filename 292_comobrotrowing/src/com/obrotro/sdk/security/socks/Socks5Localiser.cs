/*
 * Fills the SOCKS5 templates from Socks5Resources for the exception classes. The generic failure
 * text wraps an inner message, and the two redirection texts take a destination and a port.
 */
using System;
using Private.Properties;

namespace com.obrotro.sdk.security.socks
{
    public static class Socks5Localiser
    {
        public static String GetSocks5FailedMessage(String wrappedMessage)
        {
            return String.Format(Socks5Resources.socks5Exception_failed, wrappedMessage);
        }

        /// <summary>
        /// The int port is formatted by String.Format, so port 1080 appears as "1080" under the
        /// current culture.
        /// </summary>
        public static String GetSocks5FailedRedirectionPolicyMessage(String destinationUrl, int destinationPort)
        {
            return String.Format(Socks5Resources.socks5Exception_redirectionPolicy, destinationUrl, destinationPort);
        }

        public static String GetSocks5FailedRedirectionMessage(String destinationUrl, int destinationPort)
        {
            return String.Format(Socks5Resources.socks5Exception_redirection, destinationUrl, destinationPort);
        }
    }
}
