/*
 * Builds a fixed set of application resources from configuration and serves copies of them to
 * queries. The constructor runs once and turns each configured application with an enabled source
 * and a readable icon into a ResourceImpl, dropping the rest. For each query, findResources clones
 * these templates, unless the context's scope is one of the prelaunch scopes, and lets the query
 * filter them. The token, account and password members throw NotImplementedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.authentication.tokens;
using Obrotro.DeliveryServices.GenericApplications.Configuration;
using com.obrotro.wing;
using com.obrotro.wing.core;
using com.obrotro.wing.types;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
using PublicAPI.coreapi;

namespace Obrotro.DeliveryServices.GenericApplications.Wing
{
    /// <summary>
    /// Integration source which provides Generic Applications.
    /// </summary>
    public class GenericApplicationsSource : BaseProvider, AccessTokenValidator, AccountFormatConverter, IdentityInfoRequester, PasswordChanger, ISource
    {
        /// <summary>
        /// Value returned by the Name property.
        /// </summary>
        public static readonly string GenericSourceName = "_Generic_";

        /// <summary>
        /// Compared ignoring case, so "$prelaunch$" also matches, and queries in these scopes get
        /// an empty result.
        /// </summary>
        private static readonly HashSet<string> scopesToIgnore = new HashSet<string>(
            new[] { "$PRELAUNCH$", "$ANONYMOUS_PRELAUNCH$" }, StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Filled once in the constructor and not changed afterwards; findResources hands out
        /// clones of it only.
        /// </summary>
        private readonly List<Resource> templateResources;

        /// <summary>
        /// ImageFileReader maps icon paths through the current HTTP context, so this overload needs
        /// one while constructing.
        /// </summary>
        public GenericApplicationsSource(GenericApplicationsSection configuration)
            : this(configuration, new ImageFileReader())
        {
        }

        public GenericApplicationsSource(GenericApplicationsSection configuration, IImageReader imageReader)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }

            if (imageReader == null)
            {
                throw new ArgumentNullException("imageReader");
            }

            var applicationConfig = configuration.Applications.Entries();
            // Applications for which GenerateResource returns null are dropped, so a bad entry
            // shortens the list rather than failing construction. ToList makes every icon read
            // happen now instead of on each query.
            templateResources = applicationConfig.Select(appConfig => GenerateResource(appConfig, imageReader)).Where(resource => resource != null).ToList();
        }

        /// <summary>
        /// Attempt to build Resources based on the provided configuration
        /// </summary>
        /// <param name="appConfig">The configuration for a generic application</param>
        /// <param name="imageReader">Provides the ability to read a file as IcoData</param>
        /// <returns>Null if unable to generate a Resource for this configuration</returns>
        private static Resource GenerateResource(GenericApplicationElement appConfig, IImageReader imageReader)
        {
            var sourceConfig = appConfig.Source;
            // With no source section, or a disabled one, no resource is produced for this
            // application.
            if (sourceConfig == null || !sourceConfig.Enabled)
            {
                return null;
            }

            // An icon is required, so an application whose image can't be read yields no resource
            // at all.
            var icon = GenerateIcon(sourceConfig, imageReader);
            if (icon == null)
            {
                return null;
            }

            var resource = new ResourceImpl();

            resource.SetId(sourceConfig.ResourceId);
            resource.SetResourceTypes(new[] { "Obrotro.MPS.Application" });
            resource.SetDisplayName(sourceConfig.Title);
            resource.SetDisplayPath(string.Empty);
            resource.SetDescription(sourceConfig.Summary);

            // The client type comes from the application element rather than its source element,
            // which is the same value GenericApplicationsTransformer applies.
            resource.SetExtendedClientTypes(new[] { appConfig.ClientType });
            resource.SetKeywords(sourceConfig.Keywords.ToList().ToArray());
            resource.SetProperties(new PropertyValues(sourceConfig.PropertyValues.ToDictionary()));
            resource.SetFullIconData(icon);
            resource.SetEnabled(true);
            return resource;
        }

        private static IcoData GenerateIcon(GenericApplicationSourceElement sourceConfig, IImageReader imageReader)
        {
            var imageLocation = sourceConfig.ImageLocation;
            if (string.IsNullOrEmpty(imageLocation))
            {
                // imageLocation may be null here, and it is logged as an empty string.
                GenericApplicationsLogger.LogInvalidImageLocationError(imageLocation ?? string.Empty, null);
                return null;
            }

            // ImageFileReader has already traced the specific reason; this adds an event log entry
            // naming the configured location.
            var icon = imageReader.ReadIcoData(imageLocation);
            if (icon == null)
            {
                TraceHelper.Tracer.WriteError("Failed to find ico for imageLocation: '{0}'", imageLocation);
                GenericApplicationsLogger.LogInvalidImageLocationError(imageLocation, null);
                return null;
            }

            return icon;
        }

        public override QueryResult findResources(Query query, Context env)
        {
            // Each query gets fresh clones, so changes made downstream never reach the templates.
            var resources = !scopesToIgnore.Contains(env.ScopeInfo)
                ? templateResources.Select(CloneResource).ToArray()
                : new Resource[0];

            // Matching is left entirely to query.filter; the source applies none itself.
            return new QueryResult(query.filter(resources.ToList()));
        }

        private static Resource CloneResource(Resource original)
        {
            // The clone starts as an empty ResourceImpl and receives only the attribute map.
            Resource clone = new ResourceImpl();
            var cloneAttributes = clone.getAttributesForWrite();

            foreach (var entry in original.getAttributesForRead())
            {
                var key = entry.Key;
                var value = entry.Value;

                // A new list per key means adding or removing values on the clone leaves the
                // template's list intact, though the value objects themselves are shared.
                cloneAttributes[key] = new List<object>(value);
            }

            return clone;
        }

        public string Name
        {
            get { return GenericSourceName; }
        }

        public override string ComponentDescription
        {
            get
            {
                return "GenericApplications Integration Source";
            }
        }

        /// <summary>
        /// These interface members have no behaviour and throw if called.
        /// </summary>
        public ChangePasswordResult changePassword(AccessToken token, string oldPassword, string newPassword)
        {
            throw new NotImplementedException();
        }

        public AccessTokenValidity checkAccessTokenWithExpiry(AccessToken token)
        {
            throw new NotImplementedException();
        }

        public AccessTokenValidity checkAccessTokenWithAccountInfo(SIDBasedToken token)
        {
            throw new NotImplementedException();
        }

        public void fillInUserIdentityInfo(SIDBasedToken token)
        {
            throw new NotImplementedException();
        }

        public Dictionary<AccountInformation, FullAccountInfo> getFullAccountInfo(IEnumerable<AccountInformation> accountInfos)
        {
            throw new NotImplementedException();
        }
    }
}
