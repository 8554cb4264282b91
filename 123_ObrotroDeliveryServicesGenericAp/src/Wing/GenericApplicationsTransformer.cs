/*
 * Marks resources from another provider as generic applications. Each application with an enabled
 * transform section contributes a marker keyword, and a resource carrying that keyword gets the
 * application's client type and is enabled. TransformAndFilterResource always returns true, so
 * every resource passes through, changed or not.
 */
using System;
using System.Collections.Generic;
using com.obrotro.wing.core;
using Obrotro.DeliveryServices.GenericApplications.Configuration;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
using com.obrotro.wing;

namespace Obrotro.DeliveryServices.GenericApplications.Wing
{
    public class GenericApplicationsTransformer : BaseTransformer
    {
        /// <summary>
        /// Keys are marker keywords. Add throws if two enabled applications share a keyword, which
        /// fails construction.
        /// </summary>
        private readonly Dictionary<string, string> keywordToClientTypeLookup;
        /// <summary>
        /// Holds the same keywords as the lookup keys, kept as a list for the single HasAnyKeyword
        /// pre-check.
        /// </summary>
        private readonly List<string> keywords;

        public GenericApplicationsTransformer(IProvider provider, GenericApplicationsSection configuration)
            : base(provider)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }

            keywordToClientTypeLookup = new Dictionary<string, string>();
            keywords = new List<string>();
            foreach (var appConfig in configuration.Applications.Entries())
            {
                GenericApplicationTransformElement transformConfig = appConfig.Transform;

                if ((transformConfig == null) || !transformConfig.Enabled)
                {
                    continue;
                }

                keywordToClientTypeLookup.Add(transformConfig.MarkerKeyword, appConfig.ClientType);
                keywords.Add(transformConfig.MarkerKeyword);
            }
        }

        protected override bool TransformAndFilterResource(Resource resource)
        {
            // The result is ignored because this transformer only modifies resources and never
            // filters any out.
            TransformIfGenericApplicationResource(resource);
            return true;
        }

        private void TransformIfGenericApplicationResource(Resource resource)
        {
            // as we index the generic applications when building the source, rely on an indexer to
            // identify the resources rather than querying each keyword
            if (!resource.HasAnyKeyword(keywords))
            {
                return;
            }
            
            // If a resource carries several marker keywords, only the first match found is
            // applied. Dictionary enumeration order is not specified, so which one that is can't
            // be predicted.
            foreach (var transformInstruction in keywordToClientTypeLookup)
            {
                if (resource.HasKeyword(transformInstruction.Key))
                {
                    // This replaces all existing extended client types with the single configured
                    // one.
                    resource.SetExtendedClientTypes(new[] { transformInstruction.Value });
                    resource.SetEnabled(true);
                    break;
                }
            }
        }
    }
}
