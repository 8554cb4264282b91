/*
 * Turns app, document, desktop and session records from an MPS source into Resource objects for
 * the XmlClient side. The constructor reads the farm type, the aggregation group and the client
 * types the source supports once, and every builder reads these fields. BuildAppAndDocResources
 * keeps only the requested kinds, maps each one through CreateResource, and on some farm types
 * clears the aggregation id of desktops that share one. BuildSessionResource maps a session
 * together with the app it started, and chooses between an aggregated and a single id for that
 * app. The private Add* helpers turn legacy settings into typed attributes and set an attribute
 * only when the raw value maps.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

using com.obrotro.wing.core.xmlclient.util;
using com.obrotro.wing.util;
using com.obrotro.wing.types;
using com.obrotro.wing.config;
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing;
using com.obrotro.wing.core.xmlclient.types;

using Obrotro.DeliveryServices.CoreUtilities;
using InternalAPI.MPSSourceApi;

namespace com.obrotro.wing.core.mpssourceimpl
{
    /// <summary>
    /// Wrapper class that contains methods for converting to/from XmlClient  SDK and XDS types/concepts.
    /// This class is large because so many XDS concepts/types need converting to equivalents in the XmlClient SDK. 
    /// </summary>
    [Localizable(false)]
    internal sealed class ResourceConverter
    {
        /// <summary>
        /// Copied from source.FarmConfig once, at construction; BuildSessionControlResource instead
        /// reads source.FarmConfig.FarmType each time it is called.
        /// </summary>
        private readonly com.obrotro.wing.types.FarmType farmType;
        private readonly string aggregationGroup;

        private readonly MPSSourceImpl source;

        /// <summary>
        /// Used by GetCanonicalisedClientTypes, so that a resource lists only client types that
        /// this source itself offers.
        /// </summary>
        private readonly bool SourceSupportsIca;
        private readonly bool SourceSupportsRade;
        private readonly bool SourceSupportsRdp;

        public ResourceConverter(MPSSourceImpl source)
        {
            if (source == null) { throw new ArgumentNullException("source"); }

            this.source = source;
            farmType = source.FarmConfig.FarmType;
            aggregationGroup = source.FarmConfig.AggregationGroup;
            SourceSupportsIca = source.ClientTypeList.Contains(ClientType.ICA_30);
            SourceSupportsRade = source.ClientTypeList.Contains(ClientType.RADE);
            SourceSupportsRdp = source.ClientTypeList.Contains(ClientType.RDP);
        }
        /// <summary>
        /// The session gives the host and session identity, and initialApp gives the display name
        /// and launch settings. allApps is read only for the duplicate-desktop check, so it must be
        /// non-null when the farm has an aggregation group and initialApp is a desktop.
        /// </summary>
        public Resource BuildSessionResource(App session, App initialApp, List<App> allApps,
            MPSFarmConfig farmConfig)
        {
            Resource r = new ResourceImpl();
            r.SetResourceTypes(new[] { "Obrotro.MPS.Session" });

            // The id joins the source name, host id and session id with dots; for example, source
            // "FarmA", host "h1" and session "7" give "FarmA.h1.7".
            r.SetId(source.Name + "." + session.HostId + "." + session.SessionId);
            r.SetDisplayName(initialApp.DisplayName);
            r.SetNameOfSource(source.Name);
            r.SetTypeOfSource(farmType);
            r.SetIdAtSource(session.AppName);

            r.SetRemoteAccessEnabled(!session.IsDisabled);
            r.SetServerType(session.ServerType);
            r.SetHostId(session.HostId);
            r.SetHostIdType(session.HostIdType);
            r.SetSessionId(session.SessionId);
            r.SetAppIsDesktop(initialApp.IsDesktop);

            // Assignment type, host name and local-access flags are copied only for desktops;
            // applications get just the session resource type.
            if (initialApp.IsDesktop)
            {
                AddDesktopAssignmentTypeAttribute(initialApp, r);
                r.SetDesktopHostName(initialApp.DesktopHostName);

                UpdateResourceWithLocalAppAccessSettings(r, initialApp.Settings);

                r.SetSessionResourceType("Obrotro.MPS.Desktop");
            }
            else
            {
                r.SetSessionResourceType("Obrotro.MPS.Application");
            }

            // GetCookies returns null when there are no cookies, and the cookie list is then left
            // unset.
            IEnumerable<ClientCookie> cookies = GetCookies(session);
            if (cookies != null)
            {
                r.SetClientCookies(cookies);
            }

            AddDisplaySizeAttribute(initialApp, r);
            AddColorDepthAttribute(initialApp, r);
            AddAudioQualityAttribute(initialApp, r);
            AddEncryptionAttribute(initialApp, r);

            r.SetPublisherName(initialApp.PublisherName);

            // Records which id a client should use to match this session to its app resource: the
            // aggregated id or the per-source id.
            if (IsInitialAppAggregated(initialApp, allApps, farmConfig))
            {
                r.SetInitialAppResourceAggregated(true);
                r.SetInitialAppResourceId(GetAggregatedResourceId(initialApp, farmConfig));
            }
            else
            {
                r.SetInitialAppResourceAggregated(false);
                r.SetInitialAppResourceId(GetSingleResourceId(initialApp));
            }

            r.SetSslEnabled(initialApp.SSLEnabled);

            // The state is always set to DISCONNECTED here, whatever the session record says.
            r.SetSessionState(MPSSessionState.DISCONNECTED);

            r.SetLaunch(new MPSLaunchImpl(source, r));

            // Only ICA_30 is appended here; the canonicalising step that app resources go through
            // is not used for sessions.
            r.AppendAccessClientType(ClientType.ICA_30);

            if (aggregationGroup != null) { r.SetAggregationGroup(aggregationGroup); }

            return r;
        }

        /// <summary>
        /// Returns false when the farm has no aggregation group, and true for any non-desktop app.
        /// A desktop is aggregated only when no other desktop with a different AppName has the same
        /// folder and display name. For example, two desktops named "Office" in folder "Work" make
        /// each other return false, so the session falls back to the single id.
        /// </summary>
        private static bool IsInitialAppAggregated(App initialApp, List<App> allApps,
            MPSFarmConfig farmConfig)
        {
            if (!IsInAggregationGroup(farmConfig))
                return false;

            if (!initialApp.IsDesktop)
                return true;

            // The AppName test keeps initialApp from matching itself.
            bool hasDuplicateDesktop = allApps.Any(a => a.IsDesktop && a.AppName != initialApp.AppName && HaveSameAggregationResourceId(a, initialApp));
            if (hasDuplicateDesktop)
                return false;

            return true;
        }

        private static bool IsInAggregationGroup(MPSFarmConfig farmConfig)
        {
            // An empty group name counts the same as no group.
            return !String.IsNullOrEmpty(farmConfig.AggregationGroup);
        }

        private string GetSingleResourceId(App app)
        {
            return SingleResourceId.Format(source.Name, app.AppName);
        }

        // Builds the aggregated resource id from the display name and folder of the app
        private static string GetAggregatedResourceId(App app, MPSFarmConfig farmConfig)
        {
            string folder = app.Folder;
            string displayName = app.DisplayName;

            // This gives the same value that CreateResource stores as the aggregation id, so
            // HaveSameAggregationResourceId finds the apps that would collide on this id.
            return AggregatedResourceId.Format(farmConfig.AggregationGroup, folder, displayName);
        }

        // Compares the display name and folder of two apps
        private static bool HaveSameAggregationResourceId(App app1, App app2)
        {
            // Plain string equality is ordinal and case-sensitive, and two null folders count as
            // equal.
            return app1.DisplayName == app2.DisplayName && app1.Folder == app2.Folder;
        }

        /// <summary>
        /// A null or empty list gives an empty list, never null. requiredResourceTypes must be
        /// non-null, and only the three MPS type names are checked in it.
        /// </summary>
        public List<Resource> BuildAppAndDocResources(MPSFarmConfig farmConfig,
            List<App> publishedAppsAndDocs, Context env,
            HashSet<string> requiredResourceTypes)
        {
            bool includeApps = requiredResourceTypes.Contains("Obrotro.MPS.Application");
            bool includeDocs = requiredResourceTypes.Contains("Obrotro.MPS.Document");      
            bool includeDesktops = requiredResourceTypes.Contains("Obrotro.MPS.Desktop");

            List<Resource> resources = new List<Resource>();

            bool gotData = publishedAppsAndDocs != null && publishedAppsAndDocs.Count > 0;
            if (gotData)
            {
                foreach (App a in publishedAppsAndDocs)
                {
                    bool isContent = a.IsContent;
                    bool isDesktop = a.IsDesktop;
                    // An item is an application only if it is neither content nor desktop. An item
                    // flagged as both content and desktop is built if either kind is requested,
                    // and CreateResource then types it as a document because it checks IsContent
                    // first.
                    bool isApp = !isContent && !isDesktop;

                    bool buildDesktop = includeDesktops && isDesktop;
                    bool buildApp = includeApps && isApp;
                    bool buildDoc = includeDocs && isContent;

                    bool build = buildDesktop || buildApp || buildDoc;

                    if (build)
                    {
                        resources.Add(CreateResource(a, farmConfig));
                    }
                }
            }

            // Desktops are grouped by aggregation id, and every desktop in a group of two or more
            // loses its id. For example, two desktops that both map to the same group, folder and
            // name both get null, while a desktop with a unique id keeps it.
            if (FarmSupportsMultipleAssignedDesktops(farmConfig))
            {
                // This relies on the desktop type being the first entry in each resource's type
                // list, which CreateResource ensures by setting a single type.
                List<Resource> groupedDesktop = resources
                    .Where(r => "Obrotro.MPS.Desktop" == r.GetResourceTypes().FirstOrDefault())
                    .GroupBy(r => r.GetAggregationId())
                    .Where(g => g.Count() > 1)
                    .SelectMany(g => g)
                .ToList();

                groupedDesktop.ForEach(desktop => desktop.SetAggregationId(null));
            }
            return resources;
        }

        private static bool FarmSupportsMultipleAssignedDesktops(MPSFarmConfig farmConfig)
        {
            FarmType farmType = farmConfig.FarmType;
            return farmType == FarmType.RalveVan
                   || farmType == FarmType.XenApp
                   || farmType == FarmType.VDIinaBox;
        }

        /// <summary>
        /// Maps one published app to a resource. needsDesktopControl records whether the resource
        /// needs a desktop control object. It becomes true for assign-on-first-use desktops and for
        /// desktops that allow power-off.
        /// </summary>
        private Resource CreateResource(App app, MPSFarmConfig farmConfig)
        {
            Resource r = new ResourceImpl();
            bool needsDesktopControl = false;

            // This is the same format as GetSingleResourceId, so session resources can refer to
            // this id.
            r.SetId(SingleResourceId.Format(source.Name, app.AppName));
            r.SetDisplayPath(app.Folder);
            string displayName = app.DisplayName;
            r.SetDisplayName(displayName);

            // The aggregation id is set only when the farm has a non-empty aggregation group, so
            // without one every desktop keeps a null id.
            if (IsInAggregationGroup(farmConfig))
            {
                r.SetAggregationId(GetAggregatedResourceId(app, farmConfig));
            }

            // The multi-image list is preferred. In that case the display icon is the 4-bit,
            // 32-pixel entry, and it stays unset if no such entry exists. Otherwise the single
            // legacy icon fills both.
            if (!CollectionUtils.IsNullOrEmpty(app.IconData))
            {
                r.SetMultiImageIcons(app.IconData);

                Icon fourBpp32PixelIcon = app.IconData.FirstOrDefault(icon => icon.ColorDepth == 4
                                                                             && icon.Size == 32);
                if (fourBpp32PixelIcon != null) { r.SetDisplayIcon(fourBpp32PixelIcon); }
            }
            else if (app.Icon != null)
            {
                r.SetMultiImageIcons(new[] { app.Icon });
                r.SetDisplayIcon(app.Icon);
            }

            // The info list is built from whichever icons were stored above; each becomes size,
            // depth and "raw".
            Icon[] multiImageIcons = r.GetMultiImageIcons();
            if (multiImageIcons != null)
            {
                r.SetMultiImageIconsInfo(multiImageIcons.Select(ConvertToIconType));
            }

            r.SetFullIconHash(app.FullIconHash);

            IcoData iconData = app.FullIconData;
            if (iconData != null) { r.SetFullIconData(iconData); }

            r.SetDescription(app.Description);
            r.SetNameOfSource(source.Name);
            r.SetTypeOfSource(farmType);
            r.SetAggregationGroup(aggregationGroup);
            r.SetIdAtSource(app.AppName);

            r.SetSequenceNumber(app.SequenceNum);

            r.SetServerType(app.ServerType);
            r.SetShowOnDesktop(app.Desktop);
            r.SetStartMenuShow(app.Startmenu);
            r.SetStartMenuRoot(app.StartmenuRoot);
            r.SetStartMenuPath(app.StartmenuPath);
            r.SetRemoteAccessEnabled(app.RemoteAccessEnabled);
            r.SetEnabled(!app.IsDisabled);

            r.SetPublisherName(app.PublisherName);

            // Documents get only a type, an access URL and client types; they get no display
            // attributes, launch object or desktop control.
            if (app.IsContent)
            {
                r.SetResourceTypes(new[] { "Obrotro.MPS.Document" });
                r.SetAccessUrl(app.ContentAddress);

                IEnumerable<ClientType> ct = GetCanonicalisedClientTypes(app.ClientTypes);
                if (ct != null) { r.SetAccessClientTypes(ct); }
            }
            else
            {
                if (app.IsDesktop)
                {
                    r.SetResourceTypes(new[] { "Obrotro.MPS.Desktop" });
                    if (app.DesktopAssignmentType != null)
                    {
                        AddDesktopAssignmentTypeAttribute(app, r);
                        // The match is case-insensitive. Only this assignment type asks for
                        // desktop control at this point.
                        if (Strings.EqualsIgnoreCase(app.DesktopAssignmentType, "assign-on-first-use"))
                        {
                            needsDesktopControl = true;
                        }
                    }
                    r.SetDesktopHostName(app.DesktopHostName);
                }
                else
                {
                    r.SetResourceTypes(new[] { "Obrotro.MPS.Application" });
                }

                AddDisplaySizeAttribute(app, r);
                AddColorDepthAttribute(app, r);
                AddAudioQualityAttribute(app, r);
                AddEncryptionAttribute(app, r);
                // File type associations are copied only when the farm config enables them.
                if (farmConfig.FTAEnabled)
                {
                    AddFileTypeAttributes(app, r);
                }

                r.SetSslEnabled(app.SSLEnabled);

                IEnumerable<ClientType> ct = GetCanonicalisedClientTypes(app.ClientTypes);
                if (ct != null) { r.SetAccessClientTypes(ct); }

                if (app.Settings.RadeInitialApp != null)
                {
                    r.SetRadeInitialApp(app.RadeInitialApp);
                }

                if (app.Settings.RadeExtraCmdLine != null)
                {
                    r.SetRadeExtraCmdLine(app.RadeExtraCmdLine);
                }

                // When no value maps, the offline mode defaults to "none" and the license type to
                // ONLINE.
                r.SetRadeOfflineMode(app.RadeOfflineMode ?? "none");
                
                StreamingLicenseType licenseType = StreamingLicenseType.fromString(app.RadeLicenseType);
                r.SetRadeLicenseType(licenseType ?? StreamingLicenseType.ONLINE);

                if (app.Settings.RadeRunSaferLevel != null)
                {
                    r.SetRadeRunSaferLevel(app.RadeRunSaferLevel);
                }

                r.SetAppIsDesktop(app.IsDesktop);

                // The "machine-poweroff" permission turns on power-off and also asks for desktop
                // control.
                if (app.Permissions != null && app.Permissions.Contains("machine-poweroff"))
                {
                    r.SetDesktopCanPowerOff(true);
                    needsDesktopControl = true;
                }

                IEnumerable<ClientCookie> cookies = GetCookies(app);
                if (cookies != null) { r.SetClientCookies(cookies); }

                // Both reasons for desktop control have been checked by now, so the flag is final.
                if (needsDesktopControl) { r.SetDesktopControl(new MPSDesktopControlImpl(source, r)); }

                r.SetLaunch(new MPSLaunchImpl(source, r));

                UpdateResourceWithLocalAppAccessSettings(r, app.Settings);
            }

            if (aggregationGroup != null) { r.SetAggregationGroup(aggregationGroup); }

            // A workflow object is attached only when the source reports that it supports
            // workflow.
            if (source.GetWorkflowSupported())
            {
                r.SetWorkflow(new MPSResourceWorkflowImpl(source, r));
            }

            // This runs last, so it sees the resource with all its fields already set.
            var decoder = new com.obrotro.wing.core.resourceconverters.DescriptionConverter();
            decoder.Convert(r);

            return r;
        }

        /// <summary>
        /// settings must be non-null; the three local-access flags are copied as they are.
        /// </summary>
        private static void UpdateResourceWithLocalAppAccessSettings(Resource r, AppSettings settings)
        {
            r.SetHasClientHostedApps(settings.HasClientHostedApps);
            r.SetUseRTWIMode(settings.UseRTWIMode);
            r.SetUseConnectionBar(settings.UseConnectionBar);
        }

        private static IconType ConvertToIconType(Icon icon)
        {
            return new IconType(icon.Size, icon.ColorDepth, "raw");
        }

        /// <summary>
        /// Null or empty input returns null, and the caller then leaves the types unset. ICA_30 or
        /// "all" expands to ICA_30 and RDP, each kept only if the source supports it. RADE is kept
        /// only if the source supports it. Other application client types follow in input order,
        /// including repeats, and everything else is dropped. For example, "all" plus RADE on a
        /// source with ICA and RADE but no RDP gives [RADE, ICA_30]. Input that yields nothing
        /// gives an empty list, not null.
        /// </summary>
        private IEnumerable<ClientType> GetCanonicalisedClientTypes(string[] rawClientTypes)
        {
            if (CollectionUtils.IsNullOrEmpty(rawClientTypes)) { return null; }

            bool addIcaAndRdp = false;
            bool addRade = false;
            List<ClientType> ctList = new List<ClientType>();

            foreach (string r in rawClientTypes)
            {
                ClientType ct = ClientType.fromString(r);
                if (ClientType.ICA_30 == ct || r == "all")
                {
                    addIcaAndRdp = true;
                }
                else if (ClientType.RADE == ct)
                {
                    addRade = true;
                }
                else if (ClientType.IsApplicationClientType(ct))
                {
                    ctList.Add(ct);
                }
            }

            List<ClientType> result = new List<ClientType>();

            if (addRade && SourceSupportsRade) { result.Add(ClientType.RADE); }

            if (addIcaAndRdp)
            {
                if (SourceSupportsIca) { result.Add(ClientType.ICA_30); }
                if (SourceSupportsRdp) { result.Add(ClientType.RDP); }
            }

            result.AddRange(ctList);

            return result;
        }

        // Convert old websource settings to new format
        private static void AddDisplaySizeAttribute(App app, Resource r)
        {
            String windowType = app.WindowType;
            AppDisplaySize displaySize = null;

            // The comparison is case-sensitive. Pixels uses width and height, percent uses the
            // percentage, and an unknown or null window type leaves the display size unset.
            if (windowType != null)
            {
                if (windowType.Equals(AppDisplaySize.PIXELS))
                {
                    displaySize = AppDisplaySize.fromPixels(app.WindowWidth, app.WindowHeight);
                }
                else if (windowType.Equals(AppDisplaySize.PERCENT))
                {
                    displaySize = AppDisplaySize.fromPercentage(app.WindowPercentage);
                }
                else if (windowType.Equals(AppDisplaySize.FULLSCREEN))
                {
                    displaySize = AppDisplaySize.fromFullScreen();
                }
                else if (windowType.Equals(AppDisplaySize.SEAMLESS))
                {
                    displaySize = AppDisplaySize.fromSeamless();
                }
            }

            if (null != displaySize) { r.SetDisplaySize(displaySize); }
        }

        // Convert old websource settings to new format
        private static void AddColorDepthAttribute(App app, Resource r)
        {
            ColorDepth colorDepth = null;
            // A colour depth that matches none of the four constants leaves the resource's colour
            // depth unset.
            switch (app.ColorDepth)
            {
                case AppSettings.COLOR_DEPTH_16_COLORS:
                    colorDepth = ColorDepth.COLOR_16;
                    break;
                case AppSettings.COLOR_DEPTH_256_COLORS:
                    colorDepth = ColorDepth.COLOR_256;
                    break;
                case AppSettings.COLOR_DEPTH_HIGH_COLOR:
                    colorDepth = ColorDepth.COLOR_HIGH;
                    break;
                case AppSettings.COLOR_DEPTH_TRUE_COLOR:
                    colorDepth = ColorDepth.COLOR_TRUE;
                    break;
            }

            if (null != colorDepth) { r.SetColorDepth(colorDepth); }
        }


        /// <summary>
        /// Each name/value/target triplet becomes one ClientCookie. A null or empty array returns
        /// null, so callers skip setting cookies.
        /// </summary>
        private static IEnumerable<ClientCookie> GetCookies(App app)
        {
            NameValueTargetTriplet[] unTypedCookies = app.ClientCookies;
            if (CollectionUtils.IsNullOrEmpty(unTypedCookies)) { return null; }

            return unTypedCookies
                .Select(nvt => new ClientCookie(nvt.Name, nvt.Value, nvt.Target))
                .ToArray();
        }


        // Convert old websource settings to new format
        private static void AddAudioQualityAttribute(App app, Resource r)
        {
            String xScale = app.SoundType;
            // Default value = basic
            if (xScale != null && xScale != "basic")
            {
                AudioQuality audioQuality = AudioQuality.OFF;
                r.SetAudioQuality(audioQuality);
            }
        }

        // Convert old websource settings to new format
        private static void AddEncryptionAttribute(App app, Resource r)
        {
            string rawEncryption = app.EncryptionLevel;
            // A value that fromString does not map leaves the encryption level unset.
            EncryptionLevel encryptionLevel = EncryptionLevel.fromString(rawEncryption);

            if (null != encryptionLevel) { r.SetEncryptionLevel(encryptionLevel); }
        }

        /// <summary>
        /// Extensions are upper-cased, so ".txt" becomes ".TXT", and mime types keep their case. A
        /// null list on any file type is skipped, and each setter is called only when at least one
        /// value was collected.
        /// </summary>
        private static void AddFileTypeAttributes(App app, Resource r)
        {
            FileType[] fileTypes = app.FileTypes;
            if (fileTypes != null)
            {
                r.SetFileTypes(fileTypes);

                string[] extensions = fileTypes.SelectMany(type => type.SupportedExtensions ?? Enumerable.Empty<string>()).Select<string, string>(fileExt => fileExt.ToUpper()).ToArray();
                
                if (extensions.Any()) { r.SetPlaysFileExtensions(extensions); }

                string[] mimeTypes = fileTypes.SelectMany(type => type.SupportedMimeTypes ?? Enumerable.Empty<string>()).ToArray();

                if (mimeTypes.Any()) { r.SetPlaysMimetypes(mimeTypes); }
            }
        }

        private static void AddDesktopAssignmentTypeAttribute(App app, Resource r)
        {
            String rawAssignmentType = app.DesktopAssignmentType;
            // A value that fromString does not map leaves the assignment type unset.
            DesktopAssignmentType assignmentType = DesktopAssignmentType.fromString(rawAssignmentType);

            if (assignmentType != null)
            {
                r.SetDesktopAssignmentType(assignmentType);
            }
        }

        /// <summary>
        /// Builds the single resource that carries session control for this source. Its id is the
        /// current-sessions prefix, a dot and the source name.
        /// </summary>
        public Resource BuildSessionControlResource()
        {
            Resource r = new ResourceImpl();

            r.SetResourceTypes(new[] { "Obrotro.MPS.CurrentSessions" });
            r.SetId(MPSNamespacePrefix.CURRENT_SESSIONS + "." + source.Name);
            r.SetNameOfSource(source.Name);
            r.SetTypeOfSource(source.FarmConfig.FarmType);

            r.SetSessionControl(new MPSSessionControlImpl(source));

            return r;
        }
    }
}
