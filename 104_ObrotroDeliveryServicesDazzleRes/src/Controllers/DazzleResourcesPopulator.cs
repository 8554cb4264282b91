/*
 * Fills outgoing resource DTOs from wrapped resource models and adds per-resource action links.
 * The list-level Populate works in two passes over lists paired by index. The first pass copies
 * identity, descriptive fields, image metadata, Rade and desktop info, keywords and properties
 * into each DTO. The second pass builds each route URL once with a placeholder and then swaps in
 * each resource's sanitised id or thumbprint. Image metadata lists live in a static cache shared
 * by every instance, keyed by resource id and sequence number.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Web.Mvc;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Mvc.Route;
using Obrotro.DeliveryServices.ResourcesCommon.Contract;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.Helpers;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ResourcesCommon.Models.Images;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons;
using Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers;
using com.obrotro.wing.types;
using PublicAPI.coreapi;

namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{
    // Suppress non-localized strings warning on Resource Strings.
    [Localizable(false)]
    public class DazzleResourcesPopulator : ResourcePopulator
    {
        /// <summary>
        /// Static, so every populator instance reads and fills the same entries;
        /// PopulateImageMetadata supplies keys of the form id|sequenceNumber.
        /// </summary>
        private static readonly SetOnceCache<string, IList<ImageDataDto>> ImageDataCache = new SetOnceCache<string, IList<ImageDataDto>>();

        /// <summary>
        /// The image manager is kept for GetImageDataDtos, which asks it for each resource's image
        /// collection.
        /// </summary>
        public DazzleResourcesPopulator(string controllerName, IRouteResolver routeResolver, IResourceImageManager resourceImageManager)
            : base(controllerName, routeResolver)
        {
            ResourceImageManager = resourceImageManager;
        }

        protected IResourceImageManager ResourceImageManager { get; private set; }

        /// <summary>
        /// The DTO at index i must describe the resource at index i, and resourcesDto.Resources
        /// needs at least as many entries as resources, or the indexer throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public override void Populate(ControllerContext controllerContext, List<ResourceWrapper> resources, ResourcesDto resourcesDto)
        {
            int count = resources.Count;
            List<ResourceDto> resourcesList = resourcesDto.Resources;

            // The first pass fills each DTO's data fields through the single-resource Populate
            // overload.
            for (int i = 0; i < count; i++)
            {
                Populate(resources[i], resourcesList[i]);
            }

            // Links are added in a separate second pass that walks the same paired lists again.
            PopulateAllResourcesActionLinks(resources, resourcesDto);
        }

        /// <summary>
        /// Each of the seven templates is resolved through ActionUrl once per call, so the
        /// per-resource cost is only string replacement, whatever the number of resources.
        /// </summary>
        private void PopulateAllResourcesActionLinks(List<ResourceWrapper> resources, ResourcesDto resourcesDto)
        {
            // Populate unencrypted links
            string indexUrlTemplate = ActionUrl(RouteValuesWithId(IndexAction, "___id___"), "DazzleResources.Index");
            // Image and icon routes are keyed by thumbprint, while every other route here is keyed
            // by resource id.
            string imageUrlTemplate = ActionUrl(RouteValuesWithThumbprint(ImageAction, "___thumbprint___"), "DazzleResources.Image");
            string iconUrlTemplate = ActionUrl(RouteValuesWithThumbprint(IconAction, "___thumbprint___"), "DazzleResources.Icon");
            string machinePowerOffTemplate = ActionUrl(RouteValuesWithId(MachinePowerOffAction, "___id___"), "DazzleResources.MachinePowerOff");
            string launchIcaTemplate = ActionUrl(RouteValuesWithId(LaunchIcaAction, "___id___"), "DazzleResources.LaunchIca");
            string launchRadeTemplate = ActionUrl(RouteValuesWithId(LaunchRadeAction, "___id___"), "DazzleResources.LaunchRade");
            string assignDesktopTemplate = ActionUrl(RouteValuesWithId(AssignDesktopAction, "___id___"), "DazzleResources.AssignDesktop");

            for (int i = 0; i < resources.Count; i++)
            {
                ResourceWrapper resourceInfo = resources[i];
                ResourceDto resourceDto = resourcesDto.Resources[i];
                // Values are sanitised before substitution, so the same sanitised thumbprint also
                // becomes the image hash in PopulateImageMetadata.
                string sanitizedThumbprint = IdSanitiser.GetSanitisedId(resourceInfo.ImageThumbprint);
                string sanitizedId = IdSanitiser.GetSanitisedId(resourceInfo.Id);

                // Links are omitted if URL can't be computed
                string indexLink = indexUrlTemplate.Replace("___id___", sanitizedId);
                // Only the index link has this emptiness check; the image and icon links below are
                // set unconditionally.
                if (!string.IsNullOrEmpty(indexLink))
                {
                    resourceDto.SetLink(new LinkDto {Url = indexLink});
                }

                string imageLink = imageUrlTemplate.Replace("___thumbprint___", sanitizedThumbprint);
                resourceDto.SetImage(new ImageDto {Url = imageLink});

                string iconLink = iconUrlTemplate.Replace("___thumbprint___", sanitizedThumbprint);
                resourceDto.SetIcon(new IconDto {Url = iconLink});

                // The power-off and assign links depend only on the resource's capabilities, not
                // on Enabled, so disabled resources can still carry them.
                if (resourceInfo.Resource.SupportsMachinePowerOff())
                {
                    string machinePowerOffLink = machinePowerOffTemplate.Replace("___id___", sanitizedId);
                    resourceDto.SetMachinePowerOff(new MachinePowerOffDto {Url = machinePowerOffLink});
                }

                if (resourceInfo.Resource.SupportsAssign())
                {
                    string assignDesktopLink = assignDesktopTemplate.Replace("___id___", sanitizedId);
                    resourceDto.SetAssignDesktop(new AssignDesktopDto { Url = assignDesktopLink });
                }

                // Enabled
                if (resourceInfo.Enabled)
                {
                    // A null client-type array is treated as empty, so both launch checks below
                    // simply fail and no launch links are set.
                    string[] resourceClientTypes = resourceInfo.ClientTypes ?? new string[0];
                    // Only populate the link when the ClientType is ica, unless the rde protocol is set as preferred.
                    if (resourceClientTypes.Contains(ClientTypes.Ica30) ||
                        (resourceClientTypes.Contains(ClientTypes.Rdp) && !resourceClientTypes.Contains(ClientTypes.Ica30)))
                    {
                        // Example: client types {Rdp} reach here and get an ICA launch link.
                        // {Ica30, Rade} get both launch links. {Rade} alone gets only the Rade
                        // link below.
                        string launchIcaLink = launchIcaTemplate.Replace("___id___", sanitizedId);
                        resourceDto.SetLaunchIca(new LaunchIcaDto { Url = launchIcaLink });
                    }

                    // Only populate the link when the ClientType is Rade.
                    if (resourceClientTypes.Contains(ClientTypes.Rade))
                    {
                        string launchRadeLink = launchRadeTemplate.Replace("___id___", sanitizedId);
                        resourceDto.SetLaunchRade(new LaunchRadeDto { Url = launchRadeLink });
                    }
                }
            }
        }

        /// <summary>
        /// Each Populate* helper sets one part of the DTO. Content location, keywords, properties
        /// and the enabled flag are then copied directly.
        /// </summary>
        public void Populate(ResourceWrapper resourceInfo, ResourceDto resourceDto)
        {
            PopulateId(resourceDto, resourceInfo);
            PopulateName(resourceDto, resourceInfo);
            PopulateType(resourceDto, resourceInfo);
            PopulateClientTypes(resourceDto, resourceInfo);
            PopulatePath(resourceDto, resourceInfo);
            PopulateDescription(resourceDto, resourceInfo);
            PopulatePlaysFileExtensions(resourceDto, resourceInfo);
            // Image metadata goes through the static cache, so repeated calls for the same id and
            // sequence number do not query the image manager again.
            PopulateImageMetadata(resourceDto, resourceInfo);
            PopulateRade(resourceDto, resourceInfo);
            PopulateDesktopInfo(resourceDto, resourceInfo);

            PopulateAggregatedResource(resourceDto, resourceInfo);
            PopulatePublisherResourceId(resourceDto, resourceInfo);
            PopulatePublisherName(resourceDto, resourceInfo);

            resourceDto.SetContentLocation(resourceInfo.AccessUrl);
            resourceDto.SetKeywords(ToList(resourceInfo.Keywords));
            // Null properties produce a null list rather than an empty one.
            resourceDto.SetProperties(ConvertModelToContract(resourceInfo.Properties));
            resourceDto.SetEnabled(resourceInfo.Enabled);
        }

        [SuppressMessage("ReSharper", "SuggestBaseTypeForParameter")] // Ease mocking in tests
        private void PopulateDesktopInfo(ResourceDto resourceDto, ResourceWrapper resourceInfo)
        {
            // In some calls to DaaS, DesktopShared could just be absent but still AppDesktop in Resources REST APIs. Only populate Desktop info when this happens.
            string hostname = resourceInfo.DesktopHostname;
            // Unrecognised assignment types convert to null. Desktop info is therefore set only
            // when there is a hostname or one of the three mapped types. For example, a null
            // hostname with SHARED yields a DTO with a null Hostname and Shared.
            var assignmentType = ConvertModelToContract(resourceInfo.DesktopAssignmentType);
            if (hostname != null || assignmentType != null)
            {
                resourceDto.SetDesktopInfo(new DesktopInfoDto
                {
                    Hostname = hostname,
                    AssignmentType = assignmentType
                });
            }
        }

        /// <summary>
        /// A RadeDto is attached only when at least one of the two values converts to a known
        /// contract value; absent or unmapped enum values become null.
        /// </summary>
        private static void PopulateRade(ResourceDto resourceDto, ResourceWrapper resourceInfo)
        {
            RadeLicenseTypeDto? licenseType = ConvertModelToContract(resourceInfo.RadeLicenseType);
            RadeOfflineModeDto? offlineMode = ConvertModelToContract(resourceInfo.RadeOfflineMode);

            if (licenseType.HasValue || offlineMode.HasValue)
            {
                resourceDto.SetRade(new RadeDto
                {
                    LicenseType = licenseType,
                    OfflineMode = offlineMode
                });
            }
        }

        /// <summary>
        /// A null collection or null metadata yields an empty list, never null. Each entry is
        /// converted with ConvertImage, and null results or results with Size 0 are dropped.
        /// Example: three metadata entries where one converts with Size 0 give two images.
        /// </summary>
        private List<ImageDataDto> GetImageDataDtos(ResourceWrapper resourceInfo)
        {
            List<ImageDataDto> images = new List<ImageDataDto>();
            IImageCollection collection = ResourceImageManager.GetImageCollection(resourceInfo.Resource);
            ReadOnlyCollection<ImageMetaData> metaDataCollection = collection == null ? null : collection.MetaData;

            if (metaDataCollection != null)
            {
                images =
                    metaDataCollection
                    .Select(imageMetaData =>
                            {
                                return ConvertImage(imageMetaData);
                            })
                    .Where(imageDataDto => imageDataDto != null && imageDataDto.Size > 0)
                    .ToList();
            }

            return images;
        }

        protected void PopulateImageMetadata(ResourceDto resourceDto, ResourceWrapper resourceInfo)
        {
            // Example: id "desk1" with sequence number 4 gives the key "desk1|4".
            string imageCollectionKey = resourceInfo.Id + "|" + resourceInfo.SequenceNumber;
            // The factory runs only when the key has no entry; it uses the captured resourceInfo
            // and ignores the key argument.
            IList<ImageDataDto> images = ImageDataCache.GetOrCreate(imageCollectionKey, (_k) =>
                                                                                        {
                                                                                            return GetImageDataDtos(resourceInfo);
                                                                    });

            // With no images, SetImages is not called at all.
            if (images.Count > 0)
            {
                // ToList gives the DTO its own list object, so changes to the DTO's list do not
                // alter the cached list, although the element objects are shared.
                resourceDto.SetImages(images.ToList());
            }
            // The image hash is set even when no images were found.
            string sanitizedThumbprint = IdSanitiser.GetSanitisedId(resourceInfo.ImageThumbprint);
            resourceDto.SetImageHash(sanitizedThumbprint);
        }

        /// <summary>
        /// The controller and action keys come from RouteValueUtilities, and the thumbprint key
        /// comes from ThumbprintRouteKey. ActionUrl turns the resulting dictionary into a URL.
        /// </summary>
        private Dictionary<string, object> RouteValuesWithThumbprint(string action, string thumbprint)
        {
            return new Dictionary<string, object>
                   {
                       {RouteValueUtilities.ControllerKey, ControllerName},
                       {RouteValueUtilities.ActionKey, action},
                       {ThumbprintRouteKey, thumbprint},
                   };
        }

        /// <summary>
        /// Same shape as the thumbprint variant, but keyed by IdRouteKey for routes that identify a
        /// resource by id.
        /// </summary>
        private Dictionary<string, object> RouteValuesWithId(string action, string id)
        {
            return new Dictionary<string, object>
                   {
                       {RouteValueUtilities.ControllerKey, ControllerName},
                       {RouteValueUtilities.ActionKey, action},
                       {IdRouteKey, id}
                   };
        }

        // Suppress warning about passing Class-Level data members as params
        [SuppressMessage("ReSharper", "ParameterOnlyUsedForPreconditionCheck.Local")]
        private static RadeLicenseTypeDto? ConvertModelToContract(RadeLicenseType? licenseType)
        {
            // An absent license type maps to null, and so does any value outside the four cases
            // below, which falls through to the final return.
            if (!licenseType.HasValue)
            {
                return null;
            }

            switch (licenseType.Value)
            {
                case RadeLicenseType.LicenseOrder:
                    return RadeLicenseTypeDto.LicenseOrder;

                case RadeLicenseType.NamedUser:
                    return RadeLicenseTypeDto.NamedUser;

                case RadeLicenseType.PendingLicense:
                    return RadeLicenseTypeDto.PendingLicense;

                case RadeLicenseType.TokenPool:
                    return RadeLicenseTypeDto.TokenPool;
            }

            return null;
        }

        // Suppress warning about passing Class-Level data members as params
        [SuppressMessage("ReSharper", "ParameterOnlyUsedForPreconditionCheck.Local")]
        private static RadeOfflineModeDto? ConvertModelToContract(RadeOfflineMode? offlineMode)
        {
            // Same mapping pattern as the license type: absent or unlisted offline modes return
            // null.
            if (!offlineMode.HasValue)
            {
                return null;
            }

            switch (offlineMode.Value)
            {
                case RadeOfflineMode.None:
                    return RadeOfflineModeDto.None;

                case RadeOfflineMode.Always:
                    return RadeOfflineModeDto.Always;

                case RadeOfflineMode.Trial:
                    return RadeOfflineModeDto.Trial;
            }

            return null;
        }

        /// <summary>
        /// The input is not nullable, so null here only means the value is not one of the three
        /// mapped types, as the final comment notes.
        /// </summary>
        private DesktopAssignmentTypeDto? ConvertModelToContract(DesktopAssignmentType desktopAssignmentType)
        {
            if (desktopAssignmentType == DesktopAssignmentType.SHARED)
            {
                return DesktopAssignmentTypeDto.Shared;
            }

            if (desktopAssignmentType == DesktopAssignmentType.ASSIGNED)
            {
                return DesktopAssignmentTypeDto.Assigned;
            }

            if (desktopAssignmentType == DesktopAssignmentType.ASSIGN_ON_FIRST_USE)
            {
                return DesktopAssignmentTypeDto.AssignOnFirstUse;
            }

            // return null for any other type (also includes DesktopInfo.DEFAULT or undefined)
            return null;
        }

        // Parameterless types (such as List<String>) aren't allowed in published API
        // Converting string collections to lists
        [SuppressMessage("ReSharper", "ParameterOnlyUsedForPreconditionCheck.Local")]
        private static List<PropertyDto> ConvertModelToContract(PropertyValues properties)
        {
            // A null input gives null instead of an empty list, so callers can tell "no
            // properties" apart from "empty properties".
            if (properties == null)
            {
                return null;
            }

            // One PropertyDto is created per property name, in the order GetPropertyNames returns
            // them.
            return
                properties.GetPropertyNames()
                    .Select(name => CreatePropertyDto(name, properties))
                    .ToList();
        }

        /// <summary>
        /// Each name's values are copied into a new list, so the DTO does not keep the sequence
        /// returned by GetPropertyValues.
        /// </summary>
        private static PropertyDto CreatePropertyDto(string name, PropertyValues properties)
        {
            return new PropertyDto
            {
                Name = name,
                Values = properties.GetPropertyValues(name).ToList()
            };
        }
    }
}
