/*
 * Requests the list of published applications for one access token and converts the NFuse reply
 * into App objects. Callers fill the request lists and properties, then call TransactImpl.
 * TransactImpl builds one TRequestAppData, sends it, and may receive several responses. Each
 * response is checked for errors, and its app data sets are walked into AppData. Entries of type
 * "app" with an empty InName are counted in BadAppsCount rather than added. For each app, the
 * first Details entry supplies settings, content settings, icons, file types and desktop info, and
 * icon data is decoded into Icon objects.
 */
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.WingImpl.Adaptors;
using com.obrotro.authentication.tokens;
using com.obrotro.wing;
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.core.xmlclient.types;
using com.obrotro.wing.core.xmlclient.util;
using com.obrotro.wing.types;
using com.obrotro.wing.util;
using NFuseProtocol;
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.obrotro.wing.core.xmlclient.transactions.nfuse {
    public class ApplistTransaction : NFuseAccessConditionTransaction {
        /// <summary>
        /// Required. BuildRequest throws when it is null, and only a WindowsToken triggers the
        /// integrated-auth capability check.
        /// </summary>
        private readonly AccessToken accessToken;

        public ApplistTransaction(IOConfig ioConfig, AccessToken accessToken, MPSService mpsService) : base(ioConfig, mpsService) {
            this.accessToken = accessToken;
            // All list properties start empty here and have private setters, so callers add to
            // them but never replace them.
            InitializeProperties();
        }

        private void InitializeProperties() {
            AppData = new List<App>();
            DesiredAttributes = new List<String>();
            RequestedClientTypes = new List<String>();
            DesiredIcons = new List<TDesiredIconData>();
            RequestAppNames = new List<String>();
        }

        public List<string> DesiredAttributes { get; private set; }
        public List<string> RequestAppNames { get; private set; }
        public List<TDesiredIconData> DesiredIcons { get; private set; }

        /// <summary>
        /// Each call appends one icon request; BuildRequest sends the list only if it is non-empty.
        /// </summary>
        public void AddDesiredIcon(String size, String bpp, String format) {
            DesiredIcons.Add(new TDesiredIconData() { size = size, bpp = bpp, format = format });
        }

        public String ClientName { private get; set; }
        public String ClientAddress { private get; set; }
        public String ClientAddressType { private get; set; }
        public String CRC { private get; set; }
        public String Scope { private get; set; }
        public String ServerType { private get; set; }
        public List<string> RequestedClientTypes { get; private set; }
        public List<App> AppData { get; private set; }
        /// <summary>
        /// Counts app entries skipped for having a null or empty InName, summed over every response
        /// of one transaction.
        /// </summary>
        public int BadAppsCount { get; private set; }

        public override void TransactImpl() {
            // Only Windows tokens need the integrated-auth check; other tokens skip it.
            if (accessToken is WindowsToken) {
                CheckIntegratedAuthCapability(accessToken);
            }

            var request = BuildRequest();
            var responseList = SendAndReceiveMultipleNFuseMessages<TRequestAppData, TResponseAppData>(request, accessToken);
            // AppData accumulates across all responses. An error id or MPS error in any response
            // goes to handleResponseError before that response's data is processed.
            foreach (var response in responseList) {
                if ((response.ErrorId != null) || (response.MPSError != null)) {
                    handleResponseError(response);
                }

                ProcessResponseAppData(response);
            }
        }

        private TRequestAppData BuildRequest() {
            // The scope is always requested with subtree traversal.
            var doc = new TRequestAppData {
                Scope = new TScope { traverse = "subtree", Scope = Scope },
                ClientName = ClientName,
            };
            if ((ClientAddress != null) && (ClientAddressType != null)) {
                doc.ClientAddress = new TClientAddress() { ClientAddress = ClientAddress, addresstype = ClientAddressType };
            }
            // RequestAppNames is never null after construction, so AppName is always sent, as an
            // empty array when no names were added.
            if (RequestAppNames != null) {
                doc.AppName = RequestAppNames.ToArray();
            }
            // Desired details and icon data are included only when their lists have entries.
            if (!CollectionUtils.IsNullOrEmpty(DesiredAttributes)) {
                doc.DesiredDetails = DesiredAttributes.ToArray();
            }
            if (!CollectionUtils.IsNullOrEmpty(DesiredIcons)) {
                doc.DesiredIconData = DesiredIcons.ToArray();
            }
            // A missing ServerType fails the request. When set, it is sent as a one-element array.
            if (ServerType == null) {
                throw new InternalException(InternalException.ErrorId_InternalError); // paranoid
            }
            doc.ServerType = new String[] { ServerType };
            doc.CRC = CRC;
            // At least one requested client type is required.
            if (CollectionUtils.IsNullOrEmpty(RequestedClientTypes)) {
                throw new InternalException(InternalException.ErrorId_InternalError);
            }
            doc.ClientType = RequestedClientTypes.ToArray();
            // A null token throws here, after the other fields have been filled.
            if (accessToken != null) {
                var serviceSupportsIntegratedAuthentication = MPSService.ConnectionConfig.IntegratedAuthentication;
                var credsIncludeSids = QueryServiceRequiresSids(accessToken);
                doc.Credentials =
                    AccessTokenConverter.accessTokenToNFuseCredentials(accessToken, serviceSupportsIntegratedAuthentication,
                                                                       credsIncludeSids);
            } else {
                throw new InternalException(InternalException.ErrorId_InternalError);
            }
            doc.SessionContext = AccessConditionsConverter.accessConditionsToNFuseSessionContext(AccessConditions);
            return doc;
        }

        private void ProcessResponseAppData(TResponseAppData appdataResponse) {
            // Null sets, and sets without an AppDataList, are skipped silently.
            if (appdataResponse.AppDataSet != null) {
                foreach (var appdataset in appdataResponse.AppDataSet) {
                    if (appdataset != null) {
                        if (appdataset.AppDataList != null) {
                            ProcessAppDataSet(appdataset);
                        }
                    }
                }
            }
        }

        private void ProcessAppDataSet(TAppDataSet appDataSet) {
            // The cookies and RADE license type come from the set and are shared by every app
            // built from it.
            var clientCookies =
                appDataSet.ClientCookie.ConvertArray(
                    cc => new NameValueTargetTriplet(cc.name, cc.ClientCookie, cc.target));
            var radeLicenseType = appDataSet.RadeLicenseType;
            foreach (var appData in appDataSet.AppDataList) {
                if (appData != null) {
                    ProcessAppData(appData, clientCookies, radeLicenseType);
                }
            }
        }

        /// <summary>
        /// Entries with a missing DataType, or a value equal to "app" ignoring case, are processed.
        /// Other data types are dropped without counting. An entry that passes the type test but
        /// has an empty InName only increments BadAppsCount.
        /// </summary>
        private void ProcessAppData(TAppData appData, NameValueTargetTriplet[] clientCookies, string radeLicenseType) {
            if ((appData.DataType == null) || (appData.DataType.value == null) ||
                appData.DataType.value.EqualsIgnoreCase("app")) {
                if (!string.IsNullOrEmpty(appData.InName)) {
                    AppData.Add(CreateAppObj(appData, clientCookies, radeLicenseType));
                } else {
                    BadAppsCount++;
                }
            }
        }

        /// <summary>
        /// Only details[0] is read, and only the first element of its Settings, ContentSettings and
        /// Icon arrays. ContentSettings are applied after Settings, so appisdisabled, Folder,
        /// Description, RemoteAccessEnabled and the desktop and start-menu values from content
        /// settings override those from Settings. appIsDesktop comes only from Settings.
        /// </summary>
        private static App CreateAppObj(TAppData appData, NameValueTargetTriplet[] clientCookies, string radeLicenseType) {
            String contentAddress = null;
            var appIsDisabled = false;
            var appIsDesktop = false;
            var appSettings = new AppSettings();
            FileType[] fileTypes = null;
            var details = appData.Details;

            if (details != null && details.Length > 0 && details[0] != null) {
                if (details[0].Settings != null) {
                    var xsettings = details[0].Settings[0];
                    appIsDisabled = xsettings.appisdisabled;
                    appIsDesktop = xsettings.appisdesktop;
                    CopySettings(xsettings, appSettings);
                }
                if (details[0].ContentSettings != null) {
                    var xContentSettings = details[0].ContentSettings[0]; // If present, it contains all the other settings flags
                    appIsDisabled = xContentSettings.appisdisabled;
                    contentAddress = xContentSettings.ContentAddress;
                    CopyContentSettings(xContentSettings, appSettings);
                }
                if (details[0].Icon != null) {
                    var iconAsAtoPString = details[0].Icon[0];
                    // The single legacy icon string is decoded with decodeAtoP and wrapped as a
                    // 32-size 4bpp icon.
                    var iconData = ObrotroCodec.decodeAtoP(iconAsAtoPString);
                    appSettings.Icon = new Icon4Bpp(iconData, 32);
                }
                if (details[0].FileType != null) {
                    fileTypes = details[0].FileType.ConvertArray(ConvertFileType);
                }
                if (details[0].FullIconHash != null) {
                    appSettings.FullIconHash = details[0].FullIconHash;
                }
                if (details[0].FullIconData != null)
                {
                    // The full icon is base64 text, decoded into bytes for IcoData.
                    byte[] iconData = ObrotroCodec.base64Decode(details[0].FullIconData.ToCharArray());
                    appSettings.FullIconData = new IcoData(iconData);
                }
                // Desktop assignment type and host name are copied only when the type passes
                // AppSettings.validateDesktopAssignmentType; otherwise both are left unset.
                if (details[0].DesktopInfo != null &&
                   AppSettings.validateDesktopAssignmentType(details[0].DesktopInfo.DesktopAssignmentType))
                {
                    appSettings.DesktopAssignmentType = details[0].DesktopInfo.DesktopAssignmentType;
                    appSettings.DesktopHostName = details[0].DesktopInfo.DesktopHostName;
                }
            }
            // NOTE : Copy Icon Data From MFAppData to App Object
            appSettings.IconData = GetIconData(appData);

            // In the case of content publishing, there is no distinction between
            // the inname and fname so we default the fname to the inname here.
            var fname = appData.FName ?? appData.InName;
            // InName, FName, sequence number, flags, content address, file types, cookies and type
            // fields go to the App constructor; the gathered AppSettings are applied afterwards.
            var app = new App(appData.InName, fname, appData.SeqNo, appIsDisabled, appIsDesktop,
                contentAddress, fileTypes, clientCookies, appData.ServerType, appData.ClientType, appData.RadeOfflineMode, radeLicenseType);
            app.applySettings(appSettings);
            if ((appData.Permissions != null) && (appData.Permissions.PermissionId != null)) {
                // Permission ids are copied into a new list, set only when both Permissions and
                // its PermissionId array are present.
                app.Permissions = new List<string>(appData.Permissions.PermissionId);
            }
            return app;
        }

        /// <summary>
        /// SSLEnabled becomes false unless the text is exactly "true". HasClientHostedApps,
        /// UseRTWIMode and UseConnectionBar keep null for any text other than "true" or "false".
        /// </summary>
        private static void CopySettings(TSettings settings, AppSettings appSettings) {
            // Set properties on the AppSettings object.
            appSettings.Folder = new FolderPath(settings.Folder).ToString();
            appSettings.Description = settings.Description;
            appSettings.WindowType = settings.WinType;
            appSettings.WindowPercentage = settings.WinScale;
            appSettings.setWindowPixels(settings.WinWidth, settings.WinHeight);
            appSettings.ColorDepth = settings.WinColor;
            appSettings.PublisherName = settings.PublisherName;
            appSettings.SSLEnabled = ParseNfuseBoolean(settings.SSLEnabled) ?? false;
            appSettings.RemoteAccessEnabled = settings.RemoteAccessEnabled;
            appSettings.RadeInitialApp = settings.RadeInitialApp;
            appSettings.RadeExtraCmdLine = settings.RadeExtraCmdLine;
            appSettings.RadeRunSaferLevel = settings.RadeRunSaferLevel;
            appSettings.HasClientHostedApps = ParseNfuseBoolean(settings.HasClientHostedApps);
            appSettings.UseRTWIMode = ParseNfuseBoolean(settings.UseRTWIMode);
            appSettings.UseConnectionBar = ParseNfuseBoolean(settings.UseConnectionBar);
            
            if (settings.SoundType != null) {
                appSettings.SoundType = settings.SoundType.SoundType;
            }
            if (settings.Encryption != null) {
                appSettings.EncryptionLevel = settings.Encryption.Encryption;
            }
            if (settings.AppOnDesktop != null) {
                appSettings.Desktop = settings.AppOnDesktop.value;
            }
            var appInStartmenu = settings.AppInStartmenu;
            if (appInStartmenu != null) {
                appSettings.Startmenu = appInStartmenu.value;
                appSettings.StartmenuPath = appInStartmenu.AppInStartmenu;
                appSettings.StartmenuRoot = appInStartmenu.root;
            }
        }

        /// <summary>
        /// Copies settings from the XML response app data into the AppSettings object.
        /// </summary>
        /// <param name="cSettings">The ContentSettings as provided by the XML.</param>
        /// <param name="appSettings">The AppSettings object.</param>
        private static void CopyContentSettings(TContentSettings cSettings, AppSettings appSettings) {
            // Overwrites only Folder, Description, RemoteAccessEnabled and the desktop and
            // start-menu fields. Other values copied earlier by CopySettings remain.
            appSettings.Folder = new FolderPath(cSettings.Folder).ToString();
            appSettings.Description = cSettings.Description;
            appSettings.RemoteAccessEnabled = cSettings.RemoteAccessEnabled;
            if (cSettings.AppOnDesktop != null) {
                appSettings.Desktop = cSettings.AppOnDesktop.value;
            }
            var appInStartmenu = cSettings.AppInStartmenu;
            if (appInStartmenu != null) {
                appSettings.Startmenu = appInStartmenu.value;
                appSettings.StartmenuPath = appInStartmenu.AppInStartmenu;
                appSettings.StartmenuRoot = appInStartmenu.root;
            }
        }

        /// <summary>
        /// Gets a list of Icons from the nfuse returned list,
        /// currently supports 4 and 32 bpp.
        /// </summary>
        /// <param name="appData">Object containing serialized Icon Data</param>
        /// <returns>A List of Icon since there can be multiple sizes for an app icon</returns>
        private static List<Icon> GetIconData(TAppData appData) {
            // Never returns null. Icons whose format, size and bpp match neither supported kind
            // are converted to null and filtered out.
            var xmlIconDataArray = appData.IconData;
            if ((xmlIconDataArray != null) && (xmlIconDataArray.Length > 0)) {
                return xmlIconDataArray.Select(ConvertIconData).Where(icon => icon != null).ToList();
            } else {
                return new List<Icon>();
            }
        }

        private static Icon ConvertIconData(TIconData iconData) {
            var format = iconData.format;
            var size = iconData.size;
            var bpp = iconData.bpp;
            // The 4bpp check runs first, so data accepted by both checks becomes an Icon4Bpp. Data
            // accepted by neither yields null.
            if (Icon4Bpp.isSupportedIconData(format, size, bpp)) {
                byte[] iconByteArray = ObrotroCodec.base64Decode(iconData.IconData.ToCharArray());
                return new Icon4Bpp(iconByteArray, size);
            } else if (Icon32Bpp.isSupportedIconData(format, size, bpp)) {
                byte[] iconByteArray = ObrotroCodec.base64Decode(iconData.IconData.ToCharArray());
                return new Icon32Bpp(iconByteArray, size);
            }
            return null;
        }

        /// <summary>Converts a FileType object as defined by the client API into a format usable by WING.</summary>
        /// <param name="xmlFileType">A FileType as passed from the MPS</param>
        /// <returns>A FileType object for use by WING</returns>
        private static FileType ConvertFileType(TFileType xmlFileType) {
            // Only "true" in any letter case counts as set; every other value gives false.
            var isDefault = xmlFileType.isdefault.EqualsIgnoreCase("true");
            var overwrite = xmlFileType.overwrite.EqualsIgnoreCase("true");
            return new FileType(xmlFileType.name, isDefault, overwrite, xmlFileType.Description, xmlFileType.Parameters, xmlFileType.FileExtension, xmlFileType.MimeType);
        }

        /// <summary>
        /// Matching is exact and case-sensitive: "true" gives true, "false" gives false, and
        /// anything else, including "True" or null, gives null.
        /// </summary>
        private static bool? ParseNfuseBoolean(string nfuseBooleanString) {
            if ("true".Equals(nfuseBooleanString, StringComparison.Ordinal)) {
                return true;
            } else if ("false".Equals(nfuseBooleanString, StringComparison.Ordinal)) {
                return false;
            } else {
                return null;
            }
        }
    }
}
