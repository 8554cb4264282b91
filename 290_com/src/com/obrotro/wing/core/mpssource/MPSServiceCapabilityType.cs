/*
 * Models service capabilities as a closed set of singleton objects, each wrapping its wire string.
 * The private constructor registers every instance in a shared lookup table. Parse uses that table
 * to map a string back to its instance, and ToString returns the string.
 */
using System;
using System.Collections.Generic;

namespace com.obrotro.wing.core.mpssource
{
    public sealed class MPSServiceCapabilityType
    {
        private readonly String type;

        private MPSServiceCapabilityType(String type)
        {
            this.type = type;
            // Registration through the indexer overwrites, so two instances with the same string
            // would leave only the later one reachable through Parse.
            stringToObjectMapping[type] = this;
        }

        /// <summary>
        /// This field must stay above the instance fields, because static initializers run in text
        /// order. Moved below them, the constructor would write into a null dictionary and type
        /// initialization would fail.
        /// </summary>
        private static readonly Dictionary<String, MPSServiceCapabilityType> stringToObjectMapping = new Dictionary<String, MPSServiceCapabilityType>();

        public static readonly MPSServiceCapabilityType SEPARATE_CREDENTIALS_VALIDATION = new MPSServiceCapabilityType("separate-credentials-validation");
        public static readonly MPSServiceCapabilityType SESSION_SHARING = new MPSServiceCapabilityType("session-sharing");
        public static readonly MPSServiceCapabilityType LAUNCH_REFERENCE = new MPSServiceCapabilityType("launch-reference");
        public static readonly MPSServiceCapabilityType INTEGRATED_AUTHENTICATION = new MPSServiceCapabilityType("integrated-authentication");
        public static readonly MPSServiceCapabilityType RADE_SESSION_PROXY = new MPSServiceCapabilityType("rade-session-proxy");
        public static readonly MPSServiceCapabilityType MULTI_IMAGE_ICONS = new MPSServiceCapabilityType("multi-image-icons");
        public static readonly MPSServiceCapabilityType SID_ENUMERATION = new MPSServiceCapabilityType("sid-enumeration");
        public static readonly MPSServiceCapabilityType USER_IDENTITY = new MPSServiceCapabilityType("user-identity");
        public static readonly MPSServiceCapabilityType FULL_ICON_DATA = new MPSServiceCapabilityType("full-icon-data");
        public static readonly MPSServiceCapabilityType FULL_ICON_HASH = new MPSServiceCapabilityType("full-icon-hash");
        public static readonly MPSServiceCapabilityType ACCEPTS_CLIENT_IDENTITY_FOR_POWER_OFF = new MPSServiceCapabilityType("accepts-client-identity-for-power-off");
        public static readonly MPSServiceCapabilityType ACCEPT_IPV6 = new MPSServiceCapabilityType("accept-ipv6");
        public static readonly MPSServiceCapabilityType INLINE_WORKFLOW = new MPSServiceCapabilityType("inline-workflow");
        public static readonly MPSServiceCapabilityType WILDCARD_CLIENT_TYPES = new MPSServiceCapabilityType("wildcard-client-types");
        public static readonly MPSServiceCapabilityType EXTENDED_WORKSPACE_CONTROL = new MPSServiceCapabilityType("extended-workspace-control");

        public static MPSServiceCapabilityType Parse(String value)
        {
            MPSServiceCapabilityType result;
            // Trim and ToLower make matching lenient: " Session-Sharing " becomes session-sharing
            // and returns SESSION_SHARING. An unknown string leaves result null, so Parse returns
            // null, while a null argument throws on Trim.
            stringToObjectMapping.TryGetValue(value.Trim().ToLower(), out result);
            return result;
        }

        public override String ToString()
        {
            return type;
        }
    }
}
