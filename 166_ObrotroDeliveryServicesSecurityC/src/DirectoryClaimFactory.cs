/*
 * Looks up a user in the directory and turns the requested attributes into a claim.
 * CreateDirectoryClaim rejects empty input, reduces the username to a bare account name, and
 * passes it to GetAttributes. GetAttributes escapes the name into the user filter, runs one search
 * with the shared searcher under a lock, and hands the entry it finds to AddProperties.
 * AddProperties converts each present attribute to a string with a serializer chosen by
 * GetSerializer. Dispose releases the root entry and the searcher, and no search can run
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Configuration;
using System.DirectoryServices;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Delegated.Server.Serializers;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Diagnostics;
using Claim = Obrotro.DeliveryServices.Security.Claims.Claim;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Server
{
    /// <summary>
    /// AD Claim Source
    /// </summary>
    public class DirectoryClaimFactory : IDisposable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DirectoryClaimFactory"/> class.
        /// </summary>
        /// <param name="settings">The settings.</param>
        public DirectoryClaimFactory(DirectoryClaimFactorySettings settings)
        {
            Settings = settings;

            // The root entry is the base for every search and is held until Dispose.
            RootDirectoryEntry = new DirectoryEntry(settings.LdapRoot);
            // A single searcher is reused by every call, and GetAttributes changes its Filter and
            // PropertiesToLoad. Concurrent calls through the multi-threaded WCF service take
            // SearcherLock around that use, so one call's search cannot mix with another's.
            Searcher = new DirectorySearcher(RootDirectoryEntry)
                           {
                               ReferralChasing = settings.ReferralChasing,
                               SearchScope = settings.SearchScope
                           };

            // With category "person", class "user" and attribute "sAMAccountName", this gives
            // "(&(objectCategory=person)(objectClass=user)(sAMAccountName={0}))"; GetAttributes
            // fills {0} with the escaped username.
            UserFilterFormat = "(&(objectCategory=" + settings.UserCategoryName +
                               ")(objectClass=" + settings.UserClassName +
                               ")(" + settings.UserAttributeName + "={0}))";
        }

        /// <summary>
        /// Gets the settings.
        /// </summary>
        /// <value>The settings.</value>
        public DirectoryClaimFactorySettings Settings { get; protected set; }

        /// <summary>
        /// Creates the directory claim.
        /// </summary>
        /// <param name="username">The username.</param>
        /// <param name="issuer">The issuer.</param>
        /// <param name="original">The original.</param>
        /// <param name="requiredProperties">The required properties</param>
        /// <returns></returns>
        public Claim CreateDirectoryClaim(string username, string issuer, string original,
                                          IEnumerable<string> requiredProperties)
        {
            // A null result here means the input or the settings were unusable, and no directory
            // query was made.
            if (string.IsNullOrEmpty(username))
                return null;

            if (requiredProperties == null)
                return null;

            if (Settings == null)
                return null;

            // The bare name is used both for the search and as the claim's name.
            var parsedUsername = GetUsername(username);

            return DirectoryClaim.CreateDirectoryClaim(null, parsedUsername, issuer, original,
                                                       GetAttributes(parsedUsername, requiredProperties, Settings));
        }

        /// <summary>
        /// SAM-form names go through UserInfo.Parse; UPN-form names keep the part before the first
        /// '@', trimmed, so "name@realm" becomes "name"; any other input is returned unchanged.
        /// </summary>
        private static string GetUsername(string username)
        {
            if (UserInfo.IsSAM(username))
            {
                return UserInfo.Parse(username, null, null, null).Username;
            }

            if (UserInfo.IsUPN(username))
            {
                var tokens = username.Split('@');
                if (tokens.Length > 0)
                {
                    return tokens[0].Trim();
                }
            }

            return username;
        }

        /// <summary>
        /// Escapes the characters that have a meaning in an LDAP search filter.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        private static string EscapeFilterValue(string value)
        {
            // Null and empty values are returned as they are.
            if (string.IsNullOrEmpty(value))
                return value;

            var builder = new System.Text.StringBuilder();
            // Each filter special character becomes a backslash plus its two hex digits, so
            // "a*b(c)" becomes "a\2ab\28c\29"; without this, a username could change the structure
            // of the filter.
            foreach (var c in value)
            {
                switch (c)
                {
                    case '\\': builder.Append("\\5c"); break;
                    case '*': builder.Append("\\2a"); break;
                    case '(': builder.Append("\\28"); break;
                    case ')': builder.Append("\\29"); break;
                    case '\0': builder.Append("\\00"); break;
                    default: builder.Append(c); break;
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Gets the attributes.
        /// </summary>
        /// <param name="username">The username.</param>
        /// <param name="requiredProperties">The required properties.</param>
        /// <returns></returns>
        [System.ComponentModel.Localizable(false)]
        Dictionary<string, string> GetAttributes(string username,
                                                    IEnumerable<string> requiredProperties,
                                                    DirectoryClaimFactorySettings settings)
        {
            // Copied to an array once, because the sequence is used for the length check, for
            // tracing, for PropertiesToLoad and again in AddProperties.
            string[] properties = requiredProperties.ToArray();

            // An empty request returns an empty dictionary without touching the directory.
            if (properties.Length == 0)
            {
                return new Dictionary<string, string>();
            }

            // Stays null when the search finds no user or throws, so callers get null rather than
            // an empty dictionary in those cases.
            Dictionary<string, string> props = null;
            DirectoryClaimTracer.Tracer.WriteVerbose(
                "Get Properties from directory: {0}", settings.LdapRoot);

            // The lock covers setting the filter, loading properties, FindOne and reading the
            // entry, because all of these use the shared Searcher state.
            lock (SearcherLock)
            {
            try
            {
                Searcher.Filter = string.Format(UserFilterFormat, EscapeFilterValue(username));
                DirectoryClaimTracer.Tracer.WriteVerbose(
                    "Get {0} Properties using search filter: {1}", 
                    properties.Length, Searcher.Filter);

                // Tracing each property name separately is done only when verbose tracing is on.
                if (DirectoryClaimTracer.Tracer.TraceVerbose)
                {
                    foreach (var p in properties)
                    {
                        DirectoryClaimTracer.Tracer.WriteVerbose("\t{0}", p);
                    }
                }

                // Clearing removes the properties loaded by the previous call before this
                // request's properties are added.
                Searcher.PropertiesToLoad.Clear();
                Searcher.PropertiesToLoad.AddRange(properties);

                // FindOne takes only the first match, so a filter that matches several users
                // yields the attributes of one of them.
                var result = Searcher.FindOne();
                if (result != null)
                {
                    // The user entry is disposed once its values have been copied into strings.
                    using (DirectoryEntry userDirectoryEntry = result.GetDirectoryEntry())
                    {
                        props = AddProperties(properties, userDirectoryEntry, settings.Serializers, properties);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only traced; the exception is not rethrown, and props keeps its null
                // value.
                DirectoryClaimTracer.Tracer.WriteError("Error obtaining AD attributes: {0}", ex);
            }
            }

            return props;
        }

        /// <summary>
        /// Adds the properties.
        /// </summary>
        /// <param name="required"></param>
        /// <param name="userDirectoryEntry">The user directory entry.</param>
        /// <param name="serializers">The serializers.</param>
        /// <param name="requiredProperties">The required properties.</param>
        /// <returns></returns>
        protected static Dictionary<string, string> AddProperties(string[] required, DirectoryEntry userDirectoryEntry,
                                                                  IDictionary<string, ISerializer> serializers,
                                                                  IEnumerable<string> requiredProperties)
        {
            // Each argument is checked, but only requiredProperties is iterated below.
            if (required == null)
                throw new ArgumentNullException("required");

            if (userDirectoryEntry == null)
                throw new ArgumentNullException("userDirectoryEntry");

            if (requiredProperties == null)
                throw new ArgumentNullException("requiredProperties");

            var properties = new Dictionary<string, string>();

            foreach (var propertyName in requiredProperties)
            {
                // Attributes that the entry lacks are left out of the result entirely, not added
                // with an empty value.
                if (!userDirectoryEntry.Properties.Contains(propertyName))
                    continue;

                var serializer = GetSerializer(propertyName, serializers);

                var values = userDirectoryEntry.Properties[propertyName];
                // A present attribute whose value collection is null, or whose serializer is null,
                // is added with an empty string.
                if (values != null && serializer != null)
                {
                    var value = serializer.PropertyToString(values);

                    DirectoryClaimTracer.Tracer.WriteVerbose(
                        "Add property: {0} with value: {1}", propertyName, value);

                    // Dictionary.Add throws on a repeated name, so a request that lists a present
                    // attribute twice fails here; in GetAttributes that exception is caught and
                    // the result is null.
                    properties.Add(propertyName, value);
                }
                else
                {
                    DirectoryClaimTracer.Tracer.WriteVerbose(
                        "Add property: {0} with empty value", propertyName);

                    properties.Add(propertyName, string.Empty);
                }
            }

            return properties;
        }

        /// <summary>
        /// Gets the serializer.
        /// </summary>
        /// <param name="property">The property.</param>
        /// <returns></returns>
        public static ISerializer GetSerializer(string property, IDictionary<string, ISerializer> serializers)
        {
            // An attribute with no configured serializer gets a new StringSerializer on each call.
            return serializers.ContainsKey(property)
                ? serializers[property]
                : new StringSerializer();
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Each field is set to null after disposal, so a second Dispose call does nothing.
            if (RootDirectoryEntry != null)
            {
                RootDirectoryEntry.Dispose();
                RootDirectoryEntry = null;
            }

            if (Searcher != null)
            {
                Searcher.Dispose();
                Searcher = null;
            }
        }

        #region Private Fields

        private DirectoryEntry RootDirectoryEntry;
        private DirectorySearcher Searcher;
        /// <summary>
        /// Guards all use of Searcher in GetAttributes; Dispose does not take it.
        /// </summary>
        private readonly object SearcherLock = new object();

        readonly string UserFilterFormat;

        #endregion
    }

}
