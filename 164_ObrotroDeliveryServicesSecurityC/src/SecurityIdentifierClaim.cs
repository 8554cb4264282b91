namespace Obrotro.DeliveryServices.Security.Claims.Specializations
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Security.Principal;
    using System.Text;
    using Obrotro.DeliveryServices.Security.Claims.Specializations.Helpers;
    using Obrotro.DeliveryServices.Security.Claims.Interfaces;

    /// <summary>
    /// A claim that specified an NT Security Identifier.
    /// </summary>
    [Localizable(false)]
    [SuppressMessage("Localization", "Localizability:NonLocalizable", Justification = "N/A")]
    public class SecurityIdentifierClaim : Claim
    {
        /// <summary>
        /// This claim's standard name is a URI.
        /// </summary>
        public new const string ClaimTypeName = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/sid";
        public static readonly string ValueTypeName = "string";
        public static readonly string GroupsProperty = "groups";
        public static readonly char[] Separators = new char[] { ',' };
        /// <summary>
        /// Group SIDs are stored as one comma-joined string, for example
        /// "S-1-5-32-544,S-1-5-32-545". This works because SIDs contain no commas.
        /// </summary>
        private static readonly string GroupJoin = new string(Separators);

        protected SecurityIdentifierClaim(IClaimsPrincipal subject,
                                          string issuer,
                                          string original,
                                          string userSid,
                                          IDictionary<string, string> props
        )
            : base(subject, ClaimTypeName, userSid, ValueTypeName, issuer, original, props)
        { }

        /// <summary>
        /// Create a Security Identifier claim with the specified issuer and token as the original.
        /// </summary>
        /// <param name="user">
        /// The NT User identity
        /// </param>
        /// <param name="issuer">
        /// The issuer of the claim.
        /// </param>
        /// <param name="original">
        /// Some supporting data that backs the claim, typically a password token.
        /// </param>
        /// <returns>
        /// The instance of a <see cref="Claim"/>; othewise empty if no NT User identity.
        /// </returns>
        public static Claim CreateSecurityIdentiferClaim(IClaimsPrincipal subject,
            string issuer,
            string original,
            WindowsIdentity user)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }
            // An identity without a user SID, such as some anonymous tokens, is rejected as out of
            // range rather than null.
            if (user.User == null)
            {
                throw new ArgumentOutOfRangeException("user");
            }
            Claim claim = null;
            //
            //	Get the user SID
            //
            string userSid = user.User.Value;
            // This returns null when the SID string is empty, so callers must handle a null claim.
            if (!String.IsNullOrEmpty(userSid))
            {
                //
                //	Get the user group SIDs
                //
                string groupSids = null;
                if (user.Groups != null && user.Groups.Count > 0)
                {
                    // The seed is null, so the first SID is added without a leading comma. Only
                    // SecurityIdentifier entries are joined.
                    groupSids = user.Groups.OfType<SecurityIdentifier>().Aggregate(
                        (string) null,
                        (current, sid) => String.Format("{0}{1}{2}", current, current == null ? "" : GroupJoin, sid));
                }
                Dictionary<string, string> props = null;
                // A user with no groups gets no groups property at all, not an empty one.
                if (!String.IsNullOrEmpty(groupSids))
                {
                    props = new Dictionary<string, string>(1)
                    {
                        {GroupsProperty, groupSids}
                    };
                }
                claim = new SecurityIdentifierClaim(subject, issuer, original, userSid, props);
            }
            return claim;
        }

        /// <summary>
        /// Create a Security Identifer claim with the specified issuer and token as the original.
        /// </summary>
        /// <param name="userSid">The NT user security identifier.</param>
        /// <param name="groupSids">The NT group security identifer(s).</param>
        /// <param name="issuer">The issuer of the claim.</param>
        /// <param name="original">Some supporting data that backs the claim, typically a password token.</param>
        /// <returns>
        /// The instance of a <see cref="Claim"/>; othewise empty if no Sids are provided.
        /// </returns>
        public static Claim CreateSecurityIdentiferClaim(
            IClaimsPrincipal subject,
            string issuer,
            string original,
            string userSid,
            string[] groupSids)
        {
            //
            //	check user sid, cannot be null or empty
            //
            if (String.IsNullOrEmpty(userSid))
            {
                throw new ArgumentNullException("userSid");
            }

            try
            {
                // The constructor is called only to validate the SID format. A malformed SID
                // throws, which is logged and rethrown as ArgumentException.
                new SecurityIdentifier(userSid);
            }
            catch (Exception exception)
            {
                ClaimsSpecializationsLogger.InvalidSID(userSid, exception);
                throw new ArgumentException(ClaimsSpecializationsLocaliser.InvalidSID(userSid), exception);
            }
            //
            //	check group sids, cannot be null or empty
            //	and should be valid
            //
            if (groupSids == null || groupSids.Length < 1)
            {
                throw new ArgumentNullException("groupSids");
            }

            var buffer = new StringBuilder();
            // Each group is checked before it is appended, so a single bad SID rejects the whole
            // claim and nothing partial is built.
            foreach (string s in groupSids)
            {
                try
                {
                    new SecurityIdentifier(s);
                }
                catch (Exception exception)
                {
                    ClaimsSpecializationsLogger.InvalidSID(s, exception);
                    throw new ArgumentException(ClaimsSpecializationsLocaliser.InvalidSID(s), exception);
                }

                if (buffer.Length > 0)
                {
                    buffer.Append(GroupJoin);
                }
                buffer.Append(s);
            }
            Dictionary<string, string> props = null;
            if (buffer.Length > 0)
            {
                props = new Dictionary<string, string>(1)
                            {
                                {GroupsProperty, buffer.ToString()}
                            };
            }
            return new SecurityIdentifierClaim(subject, issuer, original, userSid, props);
        }


        public static bool IsSecurityIdentifierClaim(Claim claim)
        {
            return claim != null && claim.IsSecurityIdentifierClaim();
        }

        public static string User(Claim claim)
        {
            return claim == null ? null : claim.User();
        }

        public static ICollection<string> Groups(Claim claim)
        {
            return claim == null ? null : claim.Groups();
        }
    }
}
