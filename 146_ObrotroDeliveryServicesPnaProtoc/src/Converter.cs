/*
 * ConvertResourcesToResponseAppData groups resources into application data sets. It then hands
 * each resource to ConvertResourceToAppData, which picks ConvertContentDetails for documents and
 * ConvertDetails for everything else. SetDisplaySize, ConvertIcon, ConvertFileType and
 * ConvertCookie fill parts of those structures. GetLaunchSettings stands apart and reads only the
 * launch request. No state is kept between calls.
 */
namespace Obrotro.DeliveryServices.PnaProtocol.Resources
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using com.obrotro.wing;
    using com.obrotro.wing.core;
    using com.obrotro.wing.core.mpssource;
    using com.obrotro.wing.types;
    using com.obrotro.wing.util;
    using com.obrotro.xml.rt;

    using InternalAPI.MPSSourceApi;

    using NFuseProtocol;

    using Obrotro.DeliveryServices.ResourcesCommon.Contract.Helpers;
    using Obrotro.DeliveryServices.ResourcesCommon.Models.Launch;
    using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;

    /// <summary>
    /// Turns what the WING found for a PNAgent client into the NFuse application data it reads,
    /// and its launch request into launch settings. A resource carries only the attributes that
    /// the request's details asked for (PnaResourceUtilities.FilterResources removes the rest), so
    /// each part of an entry is written only when its attributes are there.
    /// </summary>
    internal static class Converter
    {
        /// <summary>
        /// A resource listing this type among its types is written as "content" with content
        /// settings instead of application settings.
        /// </summary>
        private const string DocumentResourceType = "Obrotro.MPS.Document";

        /// <summary>
        /// Every multi-image icon is labelled with this format and carries its raw bytes encoded by
        /// ObrotroCodec.b64Encode.
        /// </summary>
        private const string RawIconFormat = "raw";

        /// <summary>
        /// This is the only permission written, and only for a resource whose desktop can power
        /// off.
        /// </summary>
        private const string PowerOffPermission = "machine-poweroff";

        /// <summary>
        /// One application data set for each distinct pair of client cookies and RADE license type,
        /// in the order the resources come in.
        /// </summary>
        public static XmlMessage ConvertResourcesToResponseAppData(IEnumerable<ResourceWrapper> resources, TRequestAppData reqData)
        {
            // The filter built from the request decides which of each resource's multi-image icons
            // are written.
            Func<Icon, bool> iconFilter = PnaResourceUtilities.CreateIconFilter(reqData);
            // Grouping only works if AppDataSetCommonElements compares by value. The separate list
            // keeps first-seen order, because the dictionary's enumeration order is not
            // guaranteed.
            var appDataSets = new Dictionary<AppDataSetCommonElements, TAppDataSet>();
            var orderedAppDataSets = new List<TAppDataSet>();

            foreach (ResourceWrapper resource in resources)
            {
                // When the resource has no license type, the set's license type is null rather
                // than a string.
                StreamingLicenseType licenseType = resource.Resource.GetRadeLicenseType();
                // Null cookies become an empty array, so resources without cookies group together.
                // For example, A (cookie c1, license L), B (no cookies, no license) and C (c1, L)
                // give two sets: [A, C] and [B].
                var commonElements = new AppDataSetCommonElements(
                    resource.Resource.GetClientCookies() ?? new ClientCookie[0],
                    licenseType == null ? null : licenseType.ToString());

                TAppDataSet appDataSet;
                if (!appDataSets.TryGetValue(commonElements, out appDataSet))
                {
                    // When there are no cookies, the set's cookie array is left null rather than
                    // empty.
                    appDataSet = new TAppDataSet
                        {
                            ClientCookie = commonElements.Cookies.Length == 0 ? null : commonElements.Cookies.Select(ConvertCookie).ToArray(),
                            RadeLicenseType = commonElements.RadeLicenseType
                        };
                    appDataSets.Add(commonElements, appDataSet);
                    orderedAppDataSets.Add(appDataSet);
                }

                // Each resource is appended to its set's list in the order it arrives.
                appDataSet.AppDataList.Add(ConvertResourceToAppData(resource, iconFilter));
            }

            // Sets come out in the order in which their first resource appeared.
            return new TResponseAppData { AppDataSet = orderedAppDataSets.ToArray() };
        }

        /// <summary>
        /// A PNAgent launch request names the client and its address; display, sound and device
        /// options are those the resource was published with.
        /// </summary>
        public static LaunchSettings GetLaunchSettings(IRequestWrapper requestWrapper, PNAgentProtocol.TPNAgentResourceRequest reqData)
        {
            // The client name also serves as the device id.
            return new LaunchSettings
                {
                    ClientName = reqData.ClientName,
                    ClientAddress = reqData.ClientAddress,
                    DeviceId = reqData.ClientName
                };
        }

        private static TClientCookie ConvertCookie(ClientCookie cookie)
        {
            return new TClientCookie { name = cookie.Name, ClientCookie = cookie.Value, target = cookie.Target };
        }

        private static TAppData ConvertResourceToAppData(ResourceWrapper resourceWrapper, Func<Icon, bool> iconFilter)
        {
            Resource resource = resourceWrapper.Resource;
            // This is checked once and drives both the data type value and the choice between the
            // two details converters.
            bool isDocument = resource.GetResourceTypes().Contains(DocumentResourceType);

            ClientType[] clientTypes = resource.GetAccessClientTypes();
            Icon[] icons = resource.GetMultiImageIcons();
            // SeqNo falls back to 0 when the resource has none. ClientType and IconData stay null
            // when the resource has no client types or icons. The id is sanitised before being
            // written as InName.
            var appData = new TAppData
                {
                    InName = IdSanitiser.GetSanitisedId(resourceWrapper.Id),
                    FName = resourceWrapper.DisplayName,
                    DataType = new TDataType { value = isDocument ? "content" : "app" },
                    ServerType = resource.GetServerType(),
                    ClientType = clientTypes == null ? null : clientTypes.Select(clientType => clientType.ToString()).ToArray(),
                    RadeOfflineMode = resource.GetRadeOfflineMode(),
                    SeqNo = resource.GetSequenceNumber() ?? 0,
                    IconData = icons == null ? null : icons.Where(iconFilter).Select(ConvertIcon).ToArray(),
                    Details = new[] { isDocument ? ConvertContentDetails(resourceWrapper) : ConvertDetails(resourceWrapper) }
                };

            // Host id and session id are written only when the host id attribute is present.
            if (resource.hasAttribute(MPSAttributeName.HOST_ID))
            {
                appData.HostId = new THostId { type = resource.GetHostIdType(), HostId = resource.GetHostId() };
                appData.SessionId = resource.GetSessionId();
            }

            if (resource.GetDesktopCanPowerOff())
            {
                appData.Permissions = new TPermissions { PermissionId = new[] { PowerOffPermission } };
            }

            return appData;
        }

        private static TIconData ConvertIcon(Icon icon)
        {
            // The encoded icon bytes are wrapped into a string; size and colour depth are copied
            // from the icon.
            return new TIconData
                {
                    size = icon.Size,
                    bpp = icon.ColorDepth,
                    format = RawIconFormat,
                    IconData = new string(ObrotroCodec.b64Encode(icon.RawBytes))
                };
        }

        private static TDetails ConvertDetails(ResourceWrapper resourceWrapper)
        {
            Resource resource = resourceWrapper.Resource;
            // The disabled flag is the inverse of the wrapper's Enabled value. Folder and
            // description come from the wrapper, and the other fields come from the resource.
            var settings = new TSettings
                {
                    appisdisabled = !resourceWrapper.Enabled,
                    appisdesktop = resource.GetAppIsDesktop(),
                    Folder = resourceWrapper.DisplayPath,
                    Description = resourceWrapper.Description,
                    PublisherName = resource.GetPublisherName(),
                    RemoteAccessEnabled = resource.GetRemoteAccessEnabled(),
                    RadeInitialApp = resource.GetRadeInitialApp(),
                    RadeExtraCmdLine = resource.GetRadeExtraCmdLine(),
                    RadeRunSaferLevel = resource.GetRadeRunSaferLevel()
                };

            // Written as the strings "true" or "false", and only when the attribute is present, so
            // an absent attribute leaves SSLEnabled unset rather than "false".
            if (resource.hasAttribute(MPSAttributeName.SSL_ENABLED))
            {
                settings.SSLEnabled = resource.GetSslEnabled() ? "true" : "false";
            }

            // Leaves the window fields unset when the resource has no display size.
            SetDisplaySize(settings, resource.GetDisplaySize());

            // The colour depth is converted with toICAValue; when it is null, WinColor stays
            // unset.
            com.obrotro.wing.types.ColorDepth colorDepth = resource.GetColorDepth();
            if (colorDepth != null)
            {
                settings.WinColor = colorDepth.toICAValue();
            }

            // When no encryption level is present, the Encryption element stays null.
            EncryptionLevel encryption = resource.GetEncryptionLevel();
            if (encryption != null)
            {
                settings.Encryption = new TEncryption { Encryption = encryption.ToString() };
            }

            // Desktop and start menu placement are written only when their attributes are present,
            // even when the value read would be false.
            if (resource.hasAttribute(MPSAttributeName.SHOW_ON_DESKTOP))
            {
                settings.AppOnDesktop = new TAppOnDesktop { value = resource.GetShowOnDesktop() };
            }

            if (resource.hasAttribute(MPSAttributeName.START_MENU_SHOW))
            {
                settings.AppInStartmenu = new TAppInStartmenu
                    {
                        value = resource.GetStartMenuShow(),
                        root = resource.GetStartMenuRoot(),
                        AppInStartmenu = resource.GetStartMenuPath()
                    };
            }

            var details = new TDetails { Settings = new[] { settings } };

            Icon displayIcon = resource.GetDisplayIcon();
            if (displayIcon != null)
            {
                // The display icon goes through ObrotroCodec.encodeAtoP, a different encoding call
                // from the one ConvertIcon uses for multi-image icons.
                details.Icon = new[] { ObrotroCodec.encodeAtoP(displayIcon.RawBytes) };
            }

            FileType[] fileTypes = resource.GetFileTypes();
            // When the resource has no file types, FileType stays null rather than becoming an
            // empty array.
            if (fileTypes != null)
            {
                details.FileType = fileTypes.Select(ConvertFileType).ToArray();
            }

            return details;
        }

        private static TDetails ConvertContentDetails(ResourceWrapper resourceWrapper)
        {
            Resource resource = resourceWrapper.Resource;
            // Content entries carry the wrapper's access URL and fewer fields than application
            // settings: no display, colour, encryption, start menu or file type data.
            var contentSettings = new TContentSettings
                {
                    appisdisabled = !resourceWrapper.Enabled,
                    ContentAddress = resourceWrapper.AccessUrl,
                    Folder = resourceWrapper.DisplayPath,
                    Description = resourceWrapper.Description,
                    RemoteAccessEnabled = resource.GetRemoteAccessEnabled()
                };

            if (resource.hasAttribute(MPSAttributeName.SHOW_ON_DESKTOP))
            {
                contentSettings.AppOnDesktop = new TAppOnDesktop { value = resource.GetShowOnDesktop() };
            }

            return new TDetails { ContentSettings = new[] { contentSettings } };
        }

        /// <summary>
        /// The checks run in order: pixels, percentage, full screen, seamless, and the first match
        /// wins. A size matching none of them leaves WinType unset.
        /// </summary>
        private static void SetDisplaySize(TSettings settings, AppDisplaySize displaySize)
        {
            if (displaySize == null)
            {
                return;
            }

            if (displaySize.isPixels())
            {
                settings.WinType = AppDisplaySize.PIXELS;
                // Width and height are cast to int for the window size fields.
                settings.WinWidth = (int)displaySize.getWidth();
                settings.WinHeight = (int)displaySize.getHeight();
            }
            else if (displaySize.isPercentage())
            {
                settings.WinType = AppDisplaySize.PERCENT;
                settings.WinScale = displaySize.getPercentage();
            }
            else if (displaySize.isFullScreen())
            {
                settings.WinType = AppDisplaySize.FULLSCREEN;
            }
            else if (displaySize.isSeamless())
            {
                settings.WinType = AppDisplaySize.SEAMLESS;
            }
        }

        private static TFileType ConvertFileType(FileType fileType)
        {
            // Each boolean flag is written as the string "true" or "false"; the name, description,
            // parameters, extensions and MIME types are copied as they stand.
            return new TFileType
                {
                    name = fileType.Name,
                    isdefault = fileType.IsFarmDefault ? "true" : "false",
                    overwrite = fileType.IsOverwrite ? "true" : "false",
                    Description = fileType.Description,
                    Parameters = fileType.Parameters,
                    FileExtension = fileType.SupportedExtensions,
                    MimeType = fileType.SupportedMimeTypes
                };
        }
    }
}
