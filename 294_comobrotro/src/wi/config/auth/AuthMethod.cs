/*
 * Defines the shared model for authentication methods and a name-keyed registry of auth point
 * types. AuthMethod holds the ICA and WI auth types, an optional two-factor method, a credential
 * format, and lists of domains and UPN suffixes. Its mutators check for null, and its membership
 * tests ignore case. Equals and GetHashCode cover all of these fields and compare the lists in
 * order. AnonymousAuth fixes both auth types to anonymous and makes every domain, suffix and
 * credential-format accessor throw. AuthPointType registers its named constants in a static
 * dictionary during type initialization, so fromString can find them without regard to case.
 */
using System;
using System.Collections.Generic;
using com.obrotro.wing.util;
using com.obrotro.wi.types;
using com.obrotro.wingmgmt.api.site;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;

namespace com.obrotro.wi.config.auth
{
    /// <summary>
    /// This class defines the types of supported authentication.
    /// </summary>
    public abstract class AuthMethod
    {
        private IcaAuthType authToICAServer;
        private WIAuthType wiAuthType;
        private TwoFactorAuthMethod twoFactor;
        private CredentialFormat credentialFormat;
        private bool domainsRestricted;
        /// <summary>
        /// Both lists start empty. Their setters reject null, so the lists stay non-null unless a
        /// subclass replaces them.
        /// </summary>
        private List<string> domains = new List<string>();
        private List<string> upnSuffixes = new List<string>();

        /// <summary>
        /// The credential format starts as ALL, domain restriction starts off, and both lists start
        /// empty. Only the auth types and the two-factor method come from the caller.
        /// </summary>
        protected AuthMethod(IcaAuthType authToICAServer, TwoFactorAuthMethod twoFactorAuth, WIAuthType wiAuthType)
        {
            this.authToICAServer = authToICAServer;
            this.wiAuthType = wiAuthType;
            this.twoFactor = twoFactorAuth;

            credentialFormat = CredentialFormat.ALL;
            domainsRestricted = false;
        }

        public IcaAuthType getAuthToICAServer()
        {
            return authToICAServer;
        }

        public void setAuthToICAServer(IcaAuthType value)
        {
            this.authToICAServer = value;
        }

        public WIAuthType getWIAuthType()
        {
            return wiAuthType;
        }

        public void setWIAuthType(WIAuthType value)
        {
            this.wiAuthType = value;
        }

        public TwoFactorAuthMethod getTwoFactorAuth()
        {
            return twoFactor;
        }

        public void setTwoFactorAuth(TwoFactorAuthMethod twoFactorAuth)
        {
            twoFactor = twoFactorAuth;
        }

        public virtual CredentialFormat getCredentialFormat()
        {
            return credentialFormat;
        }

        public virtual void setCredentialFormat(CredentialFormat format)
        {
            credentialFormat = format;
        }

        public virtual bool getDomainsRestricted()
        {
            return domainsRestricted;
        }

        public virtual void setDomainsRestricted(bool value)
        {
            this.domainsRestricted = value;
        }

        /// <summary>
        /// Returns the live list. Changes a caller makes to it alter this object's equality and
        /// hash.
        /// </summary>
        public virtual List<string> getDomains()
        {
            return domains;
        }

        /// <summary>
        /// Stores the caller's list reference rather than copying it.
        /// </summary>
        public virtual void setDomains(List<string> domainsList)
        {
            if (domainsList == null)
            {
                throw new ArgumentException("Cannot set null list of domains.");
            }
            this.domains = domainsList;
        }

        /// <summary>
        /// Uses a case-insensitive match, so "CORP" matches a stored "corp". An empty list gives
        /// false. The domainsRestricted flag is not consulted here.
        /// </summary>
        public virtual bool isValidDomain(string domain)
        {
            if (domain == null)
            {
                throw new ArgumentException("Cannot check null domain.");
            }
            return domains.Any(t=>Strings.EqualsIgnoreCase(domain, t));
        }

        /// <summary>
        /// No duplicate check is made, so the same domain can appear twice. That affects list
        /// equality.
        /// </summary>
        public virtual void addDomain(string domain)
        {
            if (domain == null)
            {
                throw new ArgumentException("Cannot add null domain.");
            }
            domains.Add(domain);
        }

        public virtual List<string> getUPNSuffixes()
        {
            return upnSuffixes;
        }

        public virtual void setUPNSuffixes(List<string> value)
        {
            if (value == null)
            {
                throw new ArgumentException("Cannot set null list of UPN suffixes.");
            }
            this.upnSuffixes = value;
        }

        /// <summary>
        /// Works the same way as isValidDomain: null throws, matching ignores case, and an empty
        /// list gives false.
        /// </summary>
        public virtual bool isValidUPNSuffix(string upnSuffix)
        {
            if (upnSuffix == null)
            {
                throw new ArgumentException("Cannot check null suffix.");
            }
            return upnSuffixes.Any(t=>Strings.EqualsIgnoreCase(upnSuffix, t));
        }

        public virtual void addUPNSuffix(string upnSuffix)
        {
            if (upnSuffix == null)
            {
                throw new ArgumentException("Cannot add null suffix.");
            }
            upnSuffixes.Add(upnSuffix);
        }

        /// <summary>
        /// Compares the fields directly rather than through the virtual getters, so subclasses
        /// whose getters throw can still be compared. The concrete type is not checked here; the
        /// subclasses add that check.
        /// </summary>
        public override bool Equals(object o)
        {
            AuthMethod authMethod = o as AuthMethod;
            if (authMethod == null)
            {
                return false;
            }

            if (!AreEqualWithNull(authToICAServer, authMethod.authToICAServer))
            {
                return false;
            }
            if (!AreEqualWithNull(credentialFormat, authMethod.credentialFormat))
            {
                return false;
            }
            if (!AreListsEqualWithNull(domains, authMethod.domains))
            {
                return false;
            }
            if (domainsRestricted != authMethod.domainsRestricted)
            {
                return false;
            }
            if (!AreEqualWithNull(twoFactor, authMethod.twoFactor))
            {
                return false;
            }
            if (!AreListsEqualWithNull(upnSuffixes, authMethod.upnSuffixes))
            {
                return false;
            }
            if (!AreEqualWithNull(wiAuthType, authMethod.wiAuthType))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Each field is folded in with a multiplier of 31, using 0 for null. The restriction flag
        /// contributes 1231 when true and 1237 when false. Field order must match Equals only in
        /// which fields are covered, not in sequence.
        /// </summary>
        public override int GetHashCode()
        {
            int result = 1;
            result = 31 * result + ((authToICAServer == null) ? 0 : authToICAServer.GetHashCode());
            result = 31 * result + ((credentialFormat == null) ? 0 : credentialFormat.GetHashCode());
            // Hashes the list contents in order, so two lists with equal contents give the same
            // hash.
            result = 31 * result + ListHashCode(domains);
            result = 31 * result + ((domainsRestricted) ? 1231 : 1237);
            result = 31 * result + ((twoFactor == null) ? 0 : twoFactor.GetHashCode());
            result = 31 * result + ListHashCode(upnSuffixes);
            result = 31 * result + ((wiAuthType == null) ? 0 : wiAuthType.GetHashCode());
            return result;
        }

        /// <summary>
        /// Gives 0 for a null list and 1 for an empty one. A list holding only "a" gives 31 * 1 +
        /// "a".GetHashCode(). Because order matters, reordered lists usually hash differently.
        /// </summary>
        protected static int ListHashCode(List<string> list)
        {
            if (list == null)
            {
                return 0;
            }
            int h = 1;
            foreach (string s in list)
            {
                h = 31 * h + ((s == null) ? 0 : s.GetHashCode());
            }
            return h;
        }

        /// <summary>
        /// Two nulls count as equal and one null counts as unequal. Otherwise the result comes from
        /// v1.Equals(v2).
        /// </summary>
        protected static bool AreEqualWithNull<T>(T v1, T v2) where T : class
        {
            if (v1 == null || v2 == null)
            {
                return (v1 == null && v2 == null);
            }
            else
            {
                return v1.Equals(v2);
            }
        }

        /// <summary>
        /// The comparison is order-sensitive and element by element after a count check. For
        /// example, ["a","b"] and ["b","a"] are unequal, and so are lists of different lengths.
        /// </summary>
        protected static bool AreListsEqualWithNull<T>(IList<T> list1, IList<T> list2) where T : class
        {
            if (list1 == null || list2 == null)
            {
                return (list1 == null && list2 == null);
            }
            else
            {
                int size = list1.Count;
                if (list2.Count != size)
                {
                    return false;
                }
                for (int i = 0; i < size; i++)
                {
                    if (!AreEqualWithNull(list1[i], list2[i]))
                    {
                        return false;
                    }
                }
                return true;
            }
        }
    }

    /// <summary>
    /// This class defines all the anonymous type of authentication modules.
    /// </summary>
    public sealed class AnonymousAuth : AuthMethod
    {
        /// <summary>
        /// Fixes both auth types to ANONYMOUS and sets no two-factor method.
        /// </summary>
        public AnonymousAuth()
            : base(IcaAuthType.ANONYMOUS, null, WIAuthType.ANONYMOUS)
        {
        }

        /// <summary>
        /// Requires the other object to be an AnonymousAuth before comparing the base fields.
        /// </summary>
        public override bool Equals(Object o)
        {
            return ((o is AnonymousAuth) && base.Equals(o));
        }

        /// <summary>
        /// XORs the base hash with a fixed constant.
        /// </summary>
        public override int GetHashCode()
        {
            return 0x78A40BC1 ^ base.GetHashCode();
        }

        /// <summary>
        /// This accessor and every domain, UPN suffix and credential-format accessor below throw
        /// NotSupportedException. The base Equals and GetHashCode read the fields directly, so they
        /// keep working.
        /// </summary>
        public override bool getDomainsRestricted()
        {
            throw new NotSupportedException("Domain restriction is not supported with anonymous authentication");
        }

        public override void setDomainsRestricted(bool r)
        {
            throw new NotSupportedException("Domain restriction is not supported with anonymous authentication");
        }

        public override List<string> getDomains()
        {
            throw new NotSupportedException("Domain restriction is not supported with anonymous authentication");
        }

        public override void setDomains(List<string> l)
        {
            throw new NotSupportedException("Domain restriction is not supported with NDS authentication");
        }

        public override bool isValidDomain(string d)
        {
            throw new NotSupportedException("Domain restriction is not supported with anonymous authentication");
        }

        public override void addDomain(string d)
        {
            throw new NotSupportedException("Domain restriction is not supported with anonymous authentication");
        }

        public override List<string> getUPNSuffixes()
        {
            throw new NotSupportedException("UPN suffix restriction is not supported with anonymous authentication");
        }

        public override void setUPNSuffixes(List<string> l)
        {
            throw new NotSupportedException("Domain restriction is not supported with NDS authentication");
        }

        public override bool isValidUPNSuffix(string s)
        {
            throw new NotSupportedException("UPN suffix restriction is not supported with anonymous authentication");
        }

        public override void addUPNSuffix(string s)
        {
            throw new NotSupportedException("UPN suffix restriction is not supported with anonymous authentication");
        }

        public override CredentialFormat getCredentialFormat()
        {
            throw new NotSupportedException("Credential format restriction is not supported with anonymous authentication");
        }

        public override void setCredentialFormat(CredentialFormat format)
        {
            throw new NotSupportedException("Credential format restriction is not supported with anonymous authentication");
        }
    }

    /// <summary>
    /// The auth point type
    /// </summary>
    public sealed class AuthPointType
    {
        private readonly string name;

        /// <summary>
        /// Must stay above the static instances below. Static initializers run in textual order,
        /// and each constructor writes into this dictionary.
        /// </summary>
        private static readonly Dictionary<string, AuthPointType> ALL_INSTANCES = new Dictionary<string, AuthPointType>();

        public static AuthPointType WEB_INTERFACE = new AuthPointType("WebInterface");
        public static AuthPointType ADFS = new AuthPointType("ADFS");
        public static AuthPointType ACCESS_GATEWAY = new AuthPointType("AccessGateway");
        public static AuthPointType THIRD_PARTY = new AuthPointType("3rdParty");
        public static AuthPointType WEB_SERVER = new AuthPointType("WebServer");

        private AuthPointType(string name)
        {
            this.name = name;
            // Registers the instance under its lowercased name, for example "webinterface". A
            // later instance with the same lowercased name would replace the earlier one.
            ALL_INSTANCES[name.ToLower()] = this;
        }

        public override string ToString()
        {
            return name;
        }

        /// <summary>
        /// The lookup ignores case: "ADFS" and "adfs" both map to ADFS, and "3RDPARTY" maps to
        /// THIRD_PARTY. Null gives null. An unknown name gives whatever GetOrDefault yields for a
        /// missing key.
        /// </summary>
        public static AuthPointType fromString(string type)
        {
            return type == null ? null : ALL_INSTANCES.GetOrDefault(type.ToLower());
        }
    }
}
