/*
 * Turns resource XML, or DTOs that are already parsed, into ResourceInfo objects and a
 * ResourcesInfo list. The two parse methods hand the XML to ResourcesParser and pass the resulting
 * DTO to the matching convert method, and ConvertResources runs ConvertSingleResource on each
 * entry. ConvertSingleResource reads each optional field from the DTO, turning missing flags into
 * false and missing strings and URLs into empty strings, and fills a new ResourceInfo.
 * ResourcesInfo carries that list together with the subscriptions status, and only code in its own
 * assembly can set them.
 */
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.DazzleResources.Contract;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ResourcesHelpers;

namespace Obrotro.DeliveryServicesClients.Resources
{
    public static class ResourceParser
    {
        public static ResourceInfo ParseResource(string resourceXml)
        {
            var resourceDto = ResourcesParser.ParseResource(resourceXml);
            return ConvertSingleResource(resourceDto);
        }

        public static ResourcesInfo TryParseResources(string resourcesXml)
        {
            var resourcesDto = ResourcesParser.ParseResources(resourcesXml);
            return ConvertResources(resourcesDto);
        }

        public static ResourcesInfo ConvertResources(ResourcesDto resourcesDto)
        {

            // When the document gives no subscriptions status, subscriptions count as enabled.
            var resourcesInfo = new ResourcesInfo
                                {
                                    SubscriptionsStatus = resourcesDto.GetSubscriptionsStatus() ?? SubscriptionsStatusDto.Enabled
                                };

            // The capacity matches the DTO count, so the list holds one ResourceInfo per DTO
            // entry, in the same order.
            var resourcesInfoResources = new List<ResourceInfo>(resourcesDto.Resources.Count);

            resourcesInfoResources.AddRange(resourcesDto.Resources.Select(resourceDto => ConvertSingleResource(resourceDto)));

            resourcesInfo.Resources = resourcesInfoResources;

            return resourcesInfo;
        }

        public static ResourceInfo ConvertSingleResource(ResourceDto resourceDto)
        {
            var isRecommended = resourceDto.GetFeatured() ?? false;
            var isEnabled = resourceDto.GetEnabled() ?? false;
            // Workflow is required only when it is enabled and client interaction is not ruled
            // out. A missing interaction flag becomes null through the lifted negation and then
            // counts as true. For example, enabled true with the interaction flag absent gives
            // true, enabled true with the flag true gives false, and an absent enabled flag gives
            // false.
            var isWorkFlowRequired = (resourceDto.GetWorkflowEnabled() ?? false) &&
                                     (!resourceDto.GetWorkflowWithoutClientInteraction() ?? true);
            // Missing text fields become empty strings, so consumers can read them without null
            // checks.
            var id = resourceDto.GetId() ?? "";
            var title = resourceDto.GetTitle() ?? "";
            var path = resourceDto.GetPath() ?? "";
            var summary = resourceDto.GetSummary() ?? "";
            var type = resourceDto.GetResourceType() ?? "";


            var iconUrl = "";
            var iconId = "";
            var keywords = resourceDto.GetKeywords() ?? new List<string>();
            // A keyword of VPN in any letter case, such as vpn or Vpn, marks the resource as
            // needing a VPN.
            var requiresVpn = keywords.Any(keyword => keyword.Equals("VPN", System.StringComparison.OrdinalIgnoreCase));
            var iconUrlType = resourceDto.GetImage();
            // The icon URL and icon id stay empty unless the DTO carries an image link, and the id
            // is then taken from the image hash.
            if (iconUrlType != null)
            {
                iconUrl = iconUrlType.Url;
                iconId = resourceDto.GetImageHash();
            }

            var icaLaunchUrl = "";
            var icaLaunchUrlType = resourceDto.GetLaunchIca();
            // Each link below is copied only when both the link and its URL are present; otherwise
            // the field keeps the empty string.
            if (icaLaunchUrlType != null && icaLaunchUrlType.Url != null)
            {
                icaLaunchUrl = icaLaunchUrlType.Url;
            }

            var resourceLaunchUrl = "";
            var resourceLaunchUrlType = resourceDto.GetLink();
            if (resourceLaunchUrlType != null && resourceLaunchUrlType.Url != null)
            {
                resourceLaunchUrl = resourceLaunchUrlType.Url;
            }

            var subscriptionUrl = "";
            var subscriptionActionsUrlType = resourceDto.GetSubscriptionActions();
            if (subscriptionActionsUrlType != null && subscriptionActionsUrlType.Url != null)
            {
                subscriptionUrl = subscriptionActionsUrlType.Url;
            }

            var machinePowerOffUrl = "";
            var powerOffUrlType = resourceDto.GetMachinePowerOff();
            if (powerOffUrlType != null && powerOffUrlType.Url != null)
            {
                machinePowerOffUrl = powerOffUrlType.Url;
            }

            var assignDesktopUrl = "";
            var assignDesktopUrlType = resourceDto.GetAssignDesktop();
            if (assignDesktopUrlType != null && assignDesktopUrlType.Url != null)
            {
                assignDesktopUrl = assignDesktopUrlType.Url;
            }

            var clientTypes = resourceDto.GetClientTypes() ?? new List<string>();

            var subscriptionStatus = resourceDto.GetSubscriptionStatus();
            var subscriptionProperties = resourceDto.GetSubscriptionData();
            // A known subscription status with no subscription data gets an empty property list,
            // so SubscriptionProperties is non-null whenever SubscriptionStatus has a value.
            if (subscriptionStatus.HasValue && subscriptionProperties == null)
            {
                subscriptionProperties = new SubscriptionPropertiesDto { Properties = new List<SubscriptionPropertyDto>() };
            }

            // Unlike the other URLs, PreLaunchUrl stays null rather than empty when the one-time
            // ticket link is missing.
            string preLaunchURL = null;
            var prelaunchUrlType = resourceDto.GetAccessOneTimeTicket();
            if (prelaunchUrlType != null && prelaunchUrlType.Url != null)
            {
                preLaunchURL = prelaunchUrlType.Url;
            }

            // ContentLocation is passed straight through from the DTO, with no default applied.
            var resourceInfo = new ResourceInfo
                               {
                                   Id = id,
                                   Title = title,
                                   Path = path,
                                   Summary = summary,
                                   Type = type,
                                   ContentLocation = resourceDto.GetContentLocation(),
                                   IconId = iconId,
                                   IconUrl = iconUrl,
                                   IcaLaunchUrl = icaLaunchUrl,
                                   Keywords = keywords,
                                   Enabled = isEnabled,
                                   MachinePowerOffUrl = machinePowerOffUrl,
                                   AssignDesktopUrl = assignDesktopUrl,
                                   PreLaunchUrl = preLaunchURL,
                                   Recommended = isRecommended,
                                   RequiresVpn = requiresVpn,
                                   RequiresWorkFlow = isWorkFlowRequired,
                                   ResourceUrl = resourceLaunchUrl,
                                   SubscriptionStatus = subscriptionStatus,
                                   SubscriptionProperties = subscriptionProperties,
                                   SubscriptionUrl = subscriptionUrl,
                                   ClientTypes = clientTypes, 
                               };

            var desktopInfo = resourceDto.GetDesktopInfo();
            if (desktopInfo != null)
            {
                // Only the three listed assignment types are mapped to strings; any other value
                // leaves DesktopAssignmentType unset.
                switch (desktopInfo.AssignmentType)
                {
                    case DesktopAssignmentTypeDto.Shared:
                        resourceInfo.DesktopAssignmentType = "shared";
                        break;
                    case DesktopAssignmentTypeDto.AssignedDynamic:
                        resourceInfo.DesktopAssignmentType = "assigned";
                        break;
                    case DesktopAssignmentTypeDto.AssignOnFirstUse:
                        resourceInfo.DesktopAssignmentType = "assign-on-first-use";
                        break;
                }
                // A null or empty host name leaves DesktopHostname unset rather than setting it to
                // an empty value.
                if (!string.IsNullOrEmpty(desktopInfo.Hostname))
                {
                    resourceInfo.DesktopHostname = desktopInfo.Hostname;
                }
            }
            return resourceInfo;
        }
    }

    /// <summary>
    /// The setters are internal, so outside code can read the converted list and status, while only
    /// code in this assembly, such as ConvertResources, fills them.
    /// </summary>
    public class ResourcesInfo
    {
        public SubscriptionsStatusDto SubscriptionsStatus { get; internal set; }
        public IList<ResourceInfo> Resources { get; internal set; }
    }
}
