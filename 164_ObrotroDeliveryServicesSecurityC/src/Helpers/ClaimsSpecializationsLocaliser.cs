/*
 * Builds localized error messages by inserting a value into resource format strings, with null or
 * empty input shown as a fixed unknown placeholder. The logger and the claim code use these texts
 * for logged events and exception messages.
 */
namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Helpers
{
    using System.Diagnostics.CodeAnalysis;
    using Properties;

    [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
    [SuppressMessage("Localization", "Localizability:NonLocalizable", Justification = "These methods are the implementation of a localised proxy")]
    public static class ClaimsSpecializationsLocaliser
    {
        public static string HasPasswordClaimInvalidExpiry(string expires)
        {
            string expiresString = string.IsNullOrEmpty(expires) ? "<unknown>" : expires;
            return string.Format(Resources.HasPasswordClaimInvalidExpiryFormat, expiresString);
        }

        /// <summary>
        /// Used for both a malformed user SID and a malformed group SID.
        /// </summary>
        public static string InvalidSID(string sid)
        {
            string sidString = string.IsNullOrEmpty(sid) ? "<unknown>" : sid;
            return string.Format(Resources.InvalidSIDFormat, sidString);
        }
    }
}
