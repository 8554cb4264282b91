/*
 * Works out extra flags and links for each resource DTO from the keywords and named properties of
 * the matching resource wrapper. Populate handles one resource by first applying keyword rules,
 * then property rules. Keywords mark a resource as featured, and they enable workflow, but only
 * while the NFuse workflow adaptor is among the loaded adaptors. That check is cached in a static
 * Lazy holder that ResetNfuseWorkflowLoaded can replace. The "sso" and "FMD" properties become
 * access-ticket and follow-me-data URLs, and they displace ordinary DTO properties of the same
 * name.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web.Mvc;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers;
using Obrotro.DeliveryServices.Mvc.Route;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
using PublicAPI.coreapi;

#endregion

namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{
    public class VirtualPropertiesPopulator : DazzleSubscriptionsPopulator
    {
        // Keyword to enable workflow resource.
        private const string WorkflowEnabledKeyword = "wfs";

        // Keyword to enable client-agnostic workflow resource.
        private const string WorkflowWorkflowWithoutClientInteractionKeyword = "wfi";

        // Name of the nfuse workflow adaptor, use to check if nfuse workflow service installed.
        private const string nfuseWorkflowAdaptorTypeName = "Obrotro.DeliveryServices.Workflow.NFuse.NFuseWorkflowAdaptor";

        private const string AccessOneTimeTicketKeyword = "sso";

        private const string FollowMeDataAccessKeyword = "FMD";

        private static readonly string[] featuredKeywords = new[] { "featured", "recommended" };

        // This may change at runtime.
        private static Obrotro.DeliveryServices.CoreUtilities.Lazy<bool[]> isNfuseWorkflowLoaded;

        /// <summary>
        /// Sets up the cached adaptor check before any instance reads IsNfuseWorkflowLoaded.
        /// </summary>
        static VirtualPropertiesPopulator()
        {
            ResetNfuseWorkflowLoaded();
        }

        private static void ResetNfuseWorkflowLoaded()
        {
            // Passes FindIfNfuseWorkflowLoaded as the factory behind the holder's Value, so each
            // reset replaces the cached result.
            isNfuseWorkflowLoaded = new Obrotro.DeliveryServices.CoreUtilities.Lazy<bool[]>(FindIfNfuseWorkflowLoaded);
        }

        /// <summary>
        /// Reports whether any registered workflow adaptor's full type name equals the NFuse
        /// adaptor name, and warns about every other adaptor name it finds. The answer is wrapped
        /// in a one-element array.
        /// </summary>
        private static bool[] FindIfNfuseWorkflowLoaded()
        {
            var adaptorNames = WorkflowUtilities.GetWorkflowAdaptors().Select(wfa => wfa.GetType().FullName);

            // Determine if resource workflow is supported.
            var isNfuseAdaptor = adaptorNames.Any(name => (name == nfuseWorkflowAdaptorTypeName));

            // Report error on unknown workflow adaptors loaded.
            var unknownAdaptorNames = adaptorNames.Where(name => (name != nfuseWorkflowAdaptorTypeName));
            if (unknownAdaptorNames.Count() > 0)
            {
                TraceHelper.Tracer.WriteWarning("Unknown workflow adaptor types: {0}", unknownAdaptorNames.ToArrayString());
            }
            return new[] { isNfuseAdaptor };
        }

        private static bool IsNfuseWorkflowLoaded
        {
            get
            {
                var isLoaded = isNfuseWorkflowLoaded.Value;
                // A null or empty array counts as not loaded, so only a stored true enables
                // workflow keywords.
                return isLoaded != null && isLoaded.Length > 0 && isLoaded[0];
            }
        }

        public VirtualPropertiesPopulator(string controllerName, IRouteResolver routeResolver)
            : base(controllerName, routeResolver) { }

        public override void Populate(ControllerContext controllerContext, List<ResourceWrapper> resources, ResourcesDto resourcesDto)
        {
            // Assumes resourcesDto.Resources lines up by index with resources and has at least as
            // many entries; pairing resources[i] with dtos[i] relies on that.
            var len = resources.Count;
            var dtos = resourcesDto.Resources;
            for (var i = 0; i < len; ++i)
            {
                Populate(resources[i], dtos[i]);
            }
        }

        public void Populate(ResourceWrapper resourceInfo, ResourceDto resourceDto)
        {
            PopulateFromKeywords(resourceInfo, resourceDto);
            PopulateFromProperties(resourceInfo, resourceDto);
        }

        /// <summary>
        /// Keyword rules only ever set flags to true and never clear one that is already set.
        /// </summary>
        private static void PopulateFromKeywords(ResourceWrapper resourceInfo, ResourceDto resourceDto)
        {
            var keywords = resourceInfo.Keywords;
            if (CollectionUtils.IsNullOrEmpty(keywords))
                return;

            // Nulls are dropped and keywords are lowercased, so "Featured" or "RECOMMENDED" match,
            // and the lowercase "wfs" and "wfi" constants match any casing.
            var kws = new HashSet<string>(keywords.Where(kw => kw != null).Select(kw => kw.ToLower()));
            if (featuredKeywords.Any(kws.Contains))
            {
                resourceDto.SetFeatured(true);
            }
            if (IsNfuseWorkflowLoaded && kws.Contains(WorkflowEnabledKeyword))
            {
                resourceDto.SetWorkflowEnabled(true);
                // "wfi" counts only together with "wfs" and a loaded NFuse adaptor. For example,
                // keywords {"WFS","wfi"} set both flags, while {"wfi"} alone sets neither.
                if (kws.Contains(WorkflowWorkflowWithoutClientInteractionKeyword))
                {
                    resourceDto.SetWorkflowWithoutClientInteraction(true);
                }
            }
        }

        private static void PopulateFromProperties(ResourceWrapper resourceInfo, ResourceDto resourceDto)
        {
            var properties = resourceInfo.Properties;
            if (properties == null)
                return;

            var propCount = properties.Count();
            if (propCount == 0)
                return;

            // Each call looks up its property name without regard to case.
            SetPropertyCaseInsensitive(resourceDto, properties, AccessOneTimeTicketKeyword, (res, url) => { res.SetAccessOneTimeTicket(new AccessOneTimeTicketDto {Url = url}); });

            SetPropertyCaseInsensitive(resourceDto, properties, FollowMeDataAccessKeyword, (res, url) => { res.SetFollowMeDataAccess(new FollowMeDataAccessDto { Url = url }); });
        }

        /// <summary>
        /// Takes the first value of every property whose key matches propertyName ignoring case,
        /// then passes the first non-empty one to SetProperty. If any key matched at all, DTO
        /// properties with that name are removed even when no usable value was found. For example,
        /// "SSO"=[""] sets no ticket but still drops a DTO property named "sso".
        /// </summary>
        private static void SetPropertyCaseInsensitive(ResourceDto resourceDto, PropertyValues properties, string propertyName, Action<ResourceDto, string> SetProperty)
        {
            List<string> valueList = properties.GetProperties(entry => propertyName.Equals(entry.Key, StringComparison.InvariantCultureIgnoreCase))
                                               .Select(entry => GetFirstValue(entry.Value)).ToList();
            if (valueList.Count > 0)
            {
                var value = valueList.FirstOrDefault(v => !string.IsNullOrEmpty(v));
                if(value != null)
                {
                    SetProperty(resourceDto, value); // simply replace whatever old value is there.
                }
                // remove all previous, normal properties, as we'd rather believe virtual properties over real ones
                var props = resourceDto.GetProperties();
                if (props != null)
                {
                    resourceDto.SetProperties(props.Where((PropertyDto p) => !propertyName.Equals(p.Name, StringComparison.InvariantCultureIgnoreCase))
                        .ToList());
                }
            }
        }

        /// <summary> Get the first item in the list which is not null </summary>
        /// <param name="values"> th list of string values to read from </param>
        /// <returns> the first item on the list which is not null, or <c>null</c> if no such item </returns>
        private static string GetFirstValue(IList<string> values)
        {
            // Returns the element at index 0 as it is, or null for a null or empty list.
            return (values != null && values.Count > 0 ) ? values[0]: null;
        }

    }
}
