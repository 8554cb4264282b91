/*
 * Defines the string keys under which MPS attributes are stored on a resource.
 * MPSResourceExtensions passes each one to the attribute helpers, so every key here must match its
 * getter and setter pair there.
 */
using System;

namespace com.obrotro.wing.core.mpssource
{
    /// <summary>
    /// MpsAttributeName contains attributes names as constants Strings.
    /// </summary>
    public static class MPSAttributeName
    {
        /// <summary>
        /// Each value is a const, so it is copied into calling assemblies at compile time; changing
        /// one means rebuilding those assemblies, or they keep the old key.
        /// </summary>
        public const String APP_DISPLAY_SIZE = "Obrotro.MPS.AppDisplaySize";

        public const String COLOR_DEPTH = "Obrotro.MPS.ColorDepth";

        public const String AUDIO_QUALITY = "Obrotro.MPS.AudioQuality";

        public const String ENCRYPTION = "Obrotro.MPS.Encryption";

        public const String SHOW_ON_DESKTOP = "Obrotro.MPS.ShowOnDesktop";

        /// <summary>
        /// The three StartMenu keys and the two HostId keys add a dotted sub-name, such as
        /// Obrotro.MPS.StartMenu.Show, instead of a single camel-case word.
        /// </summary>
        public const String START_MENU_SHOW = "Obrotro.MPS.StartMenu.Show";

        public const String START_MENU_ROOT = "Obrotro.MPS.StartMenu.Root";

        public const String START_MENU_PATH = "Obrotro.MPS.StartMenu.Path";

        public const String PUBLISHER_NAME = "Obrotro.MPS.PublisherName";

        public const String SSL_ENABLED = "Obrotro.MPS.SSLEnabled";

        public const String REMOTE_ACCESS_ENABLED = "Obrotro.MPS.RemoteAccessEnabled";

        /// <summary>
        /// COOKIES, PLAYS_MIME_TYPE, PLAYS_FILE_EXTENSION, PLAYS_FILE_TYPE and ACCESS_CLIENT are
        /// read and written as multi-valued attributes by MPSResourceExtensions; the others are
        /// single values.
        /// </summary>
        public const String COOKIES = "Obrotro.MPS.Cookies";

        public const String HOST_ID = "Obrotro.MPS.HostId";

        public const String HOST_ID_TYPE = "Obrotro.MPS.HostId.Type";

        public const String SESSION_ID = "Obrotro.MPS.SessionId";

        public const String SESSION_STATE = "Obrotro.MPS.SessionState";

        public const String SESSION_RESOURCE_TYPE = "Obrotro.MPS.SessionResourceType";

        public const String PLAYS_MIME_TYPE = "Obrotro.MPS.PlaysMIMEType";

        public const String PLAYS_FILE_EXTENSION = "Obrotro.MPS.PlaysFileExtension";

        public const String PLAYS_FILE_TYPE = "Obrotro.MPS.PlaysFileType";

        public const String APP_IS_DESKTOP = "Obrotro.MPS.AppIsDesktop";

        public const String FOLDER_HAS_DESKTOP = "Obrotro.MPS.FolderHasDesktop";

        public const String SEQUENCE_NUMBER = "Obrotro.MPS.SequenceNumber";

        public const String SERVER_TYPE = "Obrotro.MPS.ServerType";

        public const String ACCESS_CLIENT = "Obrotro.MPS.AccessClient";

        /// <summary>
        /// The RADE_ keys all hold strings in the extension methods except RADE_LICENSE_TYPE, which
        /// holds a StreamingLicenseType.
        /// </summary>
        public const String RADE_INITIAL_APP = "Obrotro.MPS.RadeInitialApp";

        public const String RADE_EXTRA_CMD_LINE = "Obrotro.MPS.RadeExtraCmdLine";

        public const String RADE_RUN_SAFER_LEVEL = "Obrotro.MPS.RadeRunSaferLevel";

        public const String RADE_OFFLINE_MODE = "Obrotro.MPS.RadeOfflineMode";

        public const String RADE_LICENSE_TYPE = "Obrotro.MPS.RadeLicenseType";

        public const String DESKTOP_CAN_POWER_OFF = "Obrotro.MPS.DesktopCanPowerOff";

        public const String DESKTOP_ASSIGNMENT_TYPE = "Obrotro.MPS.DesktopAssignmentType";

        public const String DESKTOP_HOST_NAME = "Obrotro.MPS.DesktopHostName";

        public const String HAS_CLIENT_HOSTED_APPS = "Obrotro.MPS.HasClientHostedApps";

        public const String USE_RTWIMODE = "Obrotro.MPS.UseRTWIMode";

        public const String USE_CONNECTION_BAR = "Obrotro.MPS.UseConnectionBar";

        /// <summary>
        /// The resource id and its aggregated flag are independent keys with separate getters and
        /// setters.
        /// </summary>
        public const String INITIAL_APP_RESOURCE_ID = "Obrotro.MPS.InitialAppResourceId";

        public const String INITIAL_APP_RESOURCE_AGGREGATED = "Obrotro.MPS.InitialAppResourceAggregated";
    }
}
