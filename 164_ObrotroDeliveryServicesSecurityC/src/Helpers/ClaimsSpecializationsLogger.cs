/*
 * Reports each failure in the claims specializations code twice: an English line goes to the
 * shared diagnostic tracer, and a resource-based message goes to the event logger under a fixed
 * event number and category. The callers shown invoke one of these methods just before throwing
 * their matching exception.
 */
namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.Logging.Attributes;
    using Obrotro.DeliveryServices.Logging.Common;
    using Properties;

    /// <summary>
    /// Event logging for the claims specializations component.
    /// </summary>
    [LoggingConstantsClass]
    public static class ClaimsSpecializationsLogger
    {
        #region Message IDs

        /// <summary>
        /// Each reporting method uses exactly one of these event numbers, from 1 to 7, together
        /// with Category.
        /// </summary>
        private const short FailedToFindWalletProxyID = 1;
        private const short PasswordNotDecodedID = 2;
        private const short PasswordNotDecipheredID = 3;
        private const short FailedToStorePasswordID = 4;
        private const short HasPasswordClaimInvalidExpiryFormatID = 5;
        private const short HasPasswordClaimInvalidPropertiesID = 6;
        private const short InvalidSIDFormatID = 7;

        #endregion

        /// <summary>
        /// Category number 7 is attached to every event logged here.
        /// </summary>
        [LoggingCategory("Obrotro Authentication Claims Specializations")]
        public static readonly short Category = 7;

        /// <summary>
        /// This is the same tracer instance as ClaimsSpecializationsTracer.Tracer, so the tracing
        /// switches configured for that tracer govern these messages too.
        /// </summary>
        private static readonly Tracer Tracer = ClaimsSpecializationsTracer.Tracer;

        public static void FailedToFindWalletProxy()
        {
            Tracer.WriteError("Failed to obtain Credential Wallet service Proxy from the Service Locator");
            Logger.LogMessage(FailedToFindWalletProxyID, Category, MessageType.Error, null, Resources.FailedToFindWalletProxy);
        }

        public static void PasswordNotDecoded()
        {
            Tracer.WriteError("Password retrieved from the Credential Wallet was not decoded");
            Logger.LogMessage(PasswordNotDecodedID, Category, MessageType.Error, null, Resources.PasswordNotDecoded);
        }

        public static void PasswordNotDeciphered()
        {
            Tracer.WriteError("Password retrieved from the Credential Wallet was not deciphered");
            Logger.LogMessage(PasswordNotDecipheredID, Category, MessageType.Error, null, Resources.PasswordNotDeciphered);
        }

        public static void FailedToStorePassword()
        {
            Tracer.WriteError("Failed to store password in the Credential Wallet.");
            Logger.LogMessage(FailedToStorePasswordID, Category, MessageType.Error, null, Resources.FailedToStorePassword);
        }

        /// <summary>
        /// Empty or null expiry text becomes the unknown placeholder before both the trace line and
        /// the localized message are built.
        /// </summary>
        [Localizable(false)]
        public static void HasPasswordClaimInvalidExpiry(string expires)
        {
            string expiresString = string.IsNullOrEmpty(expires) ? "<unknown>" : expires;
            // The trace text stays in English, while the logged text comes from the localized
            // resource format.
            Tracer.WriteError(string.Format("Password expiry: {0} is an invalid DateTime Format.", expiresString));
            Logger.LogMessage(HasPasswordClaimInvalidExpiryFormatID, Category, MessageType.Error, null,
                ClaimsSpecializationsLocaliser.HasPasswordClaimInvalidExpiry(expiresString));
        }

        /// <summary>
        /// The detailed trace lists each missing wallet key only when error tracing is on, but the
        /// event is logged whatever the tracing state.
        /// </summary>
        public static void HasPasswordClaimInvalidProperties(IDictionary<string, string> properties)
        {
            if (Tracer.TraceError)
            {
                Tracer.WriteError("HasPassword Claim has invalid properties;");
                if (properties != null && properties.Count > 0)
                {
                    if (!properties.ContainsKey(HasPasswordClaim.WalletReferenceProperty))
                    {
                        Tracer.WriteError("\tClaim has no wallet reference property");
                    }
                    if (!properties.ContainsKey(HasPasswordClaim.KeyProperty))
                    {
                        Tracer.WriteError("\tClaim has no decipher key property");
                    }
                    if (!properties.ContainsKey(HasPasswordClaim.ExpiryProperty))
                    {
                        Tracer.WriteError("\tClaim has no expiry property");
                    }
                }
                else
                {
                    Tracer.WriteError("\tClaim has no properties;");
                }
            }
            // Logged after the optional trace detail, with the fixed resource text rather than the
            // key list.
            Logger.LogMessage(HasPasswordClaimInvalidPropertiesID, Category, MessageType.Error, null, Resources.HasPasswordClaimInvalidProperties);
        }

        [Localizable(false)]
        public static void InvalidSID(string sid, Exception ex)
        {
            string sidString = string.IsNullOrEmpty(sid) ? "<unknown>" : sid;
            Tracer.WriteError(string.Format("Security Identifer: {0} is invalid.", sidString));
            // When an exception is present, it goes to the trace as its full ToString text and to
            // the logger as the event's exception argument.
            if (ex != null)
            {
                Tracer.WriteError(ex.ToString());
            }
            Logger.LogMessage(InvalidSIDFormatID, Category, MessageType.Error, ex, ClaimsSpecializationsLocaliser.InvalidSID(sidString));
        }
    }
}
