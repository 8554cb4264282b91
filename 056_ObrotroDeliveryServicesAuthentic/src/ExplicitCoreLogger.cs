/*
 * Static helpers that report explicit-authentication warnings in two places: the trace and
 * Logger.LogMessage. Each logged message uses one shared category value plus its own code, with
 * text taken from a resource format where a value needs inserting.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Properties;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;
using Obrotro.DeliveryServices.Security.Authentication;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Core
{
    [LoggingConstantsClass]
    internal class ExplicitCoreLogger
    {
        /// <summary>
        /// Every message here is logged under this category. The code fields below tell the
        /// warnings apart within it, so changing a value changes what is recorded.
        /// </summary>
        [LoggingCategory("Explicit Authentication Common")]
        public static readonly Int16 ExplicitCoreCategory = 1002;

        public static readonly Int16 EmptyLocalSidLookupWarningCode = 1;
        public static readonly Int16 FailedToLookUpPasswordRestrictionsWarningCode = 2;
        public static readonly Int16 FailedToAcquireUpgradeableLockWarningCode = 3;
        public static readonly Int16 FailedToUpgradeToWriteLockWarningCode = 4;
        public static readonly Int16 UnableToObtainExpiryInfoWarningCode = 5;

        /// <summary>
        /// The user name is inserted into the resource text and logged with no exception.
        /// </summary>
        internal static void LocalSidLookupEmptyWarning(
            string user)
        {
            Logger.LogMessage(EmptyLocalSidLookupWarningCode, ExplicitCoreCategory, MessageType.Warning,
                              null, String.Format(Resources.LocalLookupReturnedNoSids, user));
        }

        /// <summary>
        /// The same errorCode goes into the trace line, which names NetUserModalsGet, and into the
        /// logged message.
        /// </summary>
        internal static void ErrorLookingUpPasswordRestrictions(int errorCode)
        {
            TraceHelper.Tracer.WriteWarning(String.Format("Failed to determine password restrictions. NetUserModalsGet() returned: {0}", errorCode));

            Logger.LogMessage(FailedToLookUpPasswordRestrictionsWarningCode, ExplicitCoreCategory, MessageType.Warning,
                              null, String.Format(Resources.FailedToLookupPasswordRestrictionsFormat, errorCode));
        }

        /// <summary>
        /// Fixed texts with no inserted values, for the two locking warnings.
        /// </summary>
        internal static void FailedToAcquireUpgradeableLock()
        {
            TraceHelper.Tracer.WriteWarning("Failed to acquire an upgradeable lock");

            Logger.LogMessage(FailedToAcquireUpgradeableLockWarningCode, ExplicitCoreCategory, MessageType.Warning,
                              null, Resources.FailedToAcquireUpgradeableLock);
        }

        internal static void FailedToUpgradeLock()
        {
            TraceHelper.Tracer.WriteWarning("Failed to upgrade to a write lock");

            Logger.LogMessage(FailedToUpgradeToWriteLockWarningCode, ExplicitCoreCategory, MessageType.Warning,
                              null, Resources.FailedToUpgradeToWriteLock);
        }

        internal static void UnableToObtainPasswordExpiryWarning(Exception ex, UserInfo UserInfo)
        {
            // A null UserInfo is reported as "<unknown>". The full exception is both traced and
            // handed to Logger.
            TraceHelper.Tracer.WriteWarning(String.Format("Warning unable to obtain password expiry information for user: {0}", UserInfo != null ? UserInfo.Username : "<unknown>"));
            TraceHelper.Tracer.WriteWarning(String.Format("Exception was: {0}", ex));

            Logger.LogMessage(UnableToObtainExpiryInfoWarningCode, ExplicitCoreCategory, MessageType.Warning,
                              ex, String.Format(Resources.UnableToObtainExpiryInfoFormat, UserInfo != null ? UserInfo.Username : "<unknown>"));
        }
    }
}
