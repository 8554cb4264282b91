/*
 * Adds yes/no queries over the IIS enums. Each app pool extension compares a pool's IdentityType
 * with one fixed value through a shared private helper. The auth flag extensions test whether
 * every bit of a given flag is set, and FromLong turns a number into AuthFlags, keeping only the
 * bits that some AuthFlags member defines.
 */
using System;
using System.Collections;
using System.Linq;

namespace Obrotro.DeliveryServices.Web.IISInterfaces
{
    public static class AppPoolExtensions
    {
        public static bool IsAppPoolIdentity(this IAppPool appPool)
        {
            return IsExpectedIdentityType(appPool, IdentityType.ApplicationPoolIdentity);
        }

        public static bool IsCustomAccount(this IAppPool appPool)
        {
            return IsExpectedIdentityType(appPool, IdentityType.SpecificUser);
        }

        public static bool IsLocalService(this IAppPool appPool)
        {
            return IsExpectedIdentityType(appPool, IdentityType.LocalService);
        }

        public static bool IsLocalSystem(this IAppPool appPool)
        {
            return IsExpectedIdentityType(appPool, IdentityType.LocalSystem);
        }

        public static bool IsNetworkService(this IAppPool appPool)
        {
            return IsExpectedIdentityType(appPool, IdentityType.NetworkService);
        }

        private static bool IsExpectedIdentityType(this IAppPool appPool, IdentityType expectedIdentityType)
        {
            // A null appPool throws NullReferenceException here, because an extension call on null
            // still runs the method.
            return (appPool.IdentityType == expectedIdentityType);
        }
    }

    public static class AuthFlagsExtensions
    {
        /// <summary>
        /// Computed once from the enum: 0x01|0x02|0x04|0x10|0x40|0x80 gives 0xD7; the aliases
        /// repeat 0x01 and None adds nothing.
        /// </summary>
        private static readonly int validFlagsMask =
            Enum.GetValues(typeof(AuthFlags)).Cast<int>().Aggregate(0, (combinedFlags, flag) => combinedFlags | flag);

        public static bool IsNoneEnabled(this AuthFlags flags)
        {
            // Uses exact equality on purpose, since IsFlagSet(x, None) is true for any x because x
            // & 0 equals 0.
            return flags == AuthFlags.None;
        }

        public static bool IsAnonymousEnabled(this AuthFlags flags)
        {
            return IsFlagSet(flags, AuthFlags.AuthAnonymous);
        }

        public static bool IsBasicEnabled(this AuthFlags flags)
        {
            return IsFlagSet(flags, AuthFlags.AuthBasic);
        }

        public static bool IsMD5Enabled(this AuthFlags flags)
        {
            return IsFlagSet(flags, AuthFlags.AuthMD5);
        }

        public static bool IsNTLMEnabled(this AuthFlags flags)
        {
            return IsFlagSet(flags, AuthFlags.AuthNTLM);
        }

        public static bool IsPassportEnabled(this AuthFlags flags)
        {
            return IsFlagSet(flags, AuthFlags.AuthPassport);
        }

        public static bool IsCertificateEnabled(this AuthFlags flags)
        {
            return IsFlagSet(flags, AuthFlags.AuthCertificate);
        }

        public static bool IsFlagSet(AuthFlags flags, AuthFlags mask)
        {
            // Every bit of mask must be present: with flags 0x05, mask 0x05 gives true and mask
            // 0x06 gives false.
            return (flags & mask) == mask;
        }

        public static AuthFlags FromLong(long authFlags)
        {
            // Values outside 0 to int.MaxValue throw instead of being truncated by the cast.
            if (authFlags > int.MaxValue || authFlags < 0)
            {
                throw new ArgumentOutOfRangeException("authFlags");
            }

            // Undefined bits are dropped: 0xFF & 0xD7 gives 0xD7, which removes 0x08 and 0x20.
            return (AuthFlags)(validFlagsMask & authFlags);
        }
    }
}
