/*
 * Holds, as one set of names, the section names, value names and fixed value texts of a launch
 * file, so the code that writes a file and the code that reads it back use the same spellings. Two
 * helpers convert a nullable bool to and from the On/Off texts. The fields are static readonly
 * rather than const, so their values are read at run time and cannot serve as case labels or
 * attribute arguments.
 */
using System;

namespace com.obrotro.wing
{
    /// <summary>
    /// The section, value and setting names of launch (ICA) files that the launch code writes and
    /// reads back.
    /// </summary>
    public static class ICAConstants
    {
        /// <summary>
        /// Section names; each value name below belongs under one of these sections in a file.
        /// </summary>
        public static readonly string SECTION_APPLICATION = "Application";
        public static readonly string SECTION_APPSERVERS = "ApplicationServers";
        public static readonly string SECTION_ENCODING = "Encoding";
        public static readonly string SECTION_WFCLIENT = "WFClient";
        /// <summary>
        /// Value names, the keys on the left of "=" in a section, are listed in alphabetical order;
        /// keep new names in that order.
        /// </summary>
        public static readonly string VALNAME_ADDRESS = "Address";
        public static readonly string VALNAME_AUDIO_BANDWIDTH_LIMIT = "AudioBandwidthLimit";
        public static readonly string VALNAME_AUTOLOGON_ALLOWED = "AutologonAllowed";
        public static readonly string VALNAME_BROWSER_PROTOCOL = "BrowserProtocol";
        public static readonly string VALNAME_CGP_ADDRESS = "CGPAddress";
        public static readonly string VALNAME_CGP_SECURITY_TICKET = "CGPSecurityTicket";
        public static readonly string VALNAME_CLEAR_PASSWORD = "ClearPassword";
        public static readonly string VALNAME_CLIENT_AUDIO = "ClientAudio";
        public static readonly string VALNAME_CLIENT_HOSTED_APPS = "ClientHostedApps";
        public static readonly string VALNAME_CLIENT_NAME = "ClientName";
        public static readonly string VALNAME_COM_ALLOWED = "COMAllowed";
        public static readonly string VALNAME_CONNECTION_BAR = "ConnectionBar";
        public static readonly string VALNAME_CPM_ALLOWED = "CPMAllowed";
        public static readonly string VALNAME_DESIRED_COLOR = "DesiredColor";
        public static readonly string VALNAME_DESIRED_H_RES = "DesiredHRes";
        public static readonly string VALNAME_DESIRED_V_RES = "DesiredVRes";
        public static readonly string VALNAME_DESKTOP_RESTART_ALLOWED = "DesktopRestartAllowed";
        public static readonly string VALNAME_DISABLE_CTRL_ALT_DEL = "DisableCtrlAltDel";
        public static readonly string VALNAME_DOMAIN = "Domain";
        public static readonly string VALNAME_ENABLE_SESSION_SHARING = "EnableSessionSharing";
        public static readonly string VALNAME_ENCRYPTION_SESSION_LEVEL = "EncryptionSessionLevel";
        public static readonly string VALNAME_FONT_SMOOTHING_TYPE = "FontSmoothingType";
        public static readonly string VALNAME_HTTP_BROWSER_ADDRESS = "HTTPBrowserAddress";
        public static readonly string VALNAME_ICA_SOCKS_PROTOCOL_VERSION = "ICASocksProtocolVersion";
        public static readonly string VALNAME_ICA_SOCKS_PROXY_HOST = "ICASocksProxyHost";
        public static readonly string VALNAME_ICA_SOCKS_PROXY_PORT_NUMBER = "ICASocksProxyPortNumber";
        public static readonly string VALNAME_INITIAL_PROGRAM = "InitialProgram";
        public static readonly string VALNAME_INPUTENCODING = "InputEncoding";
        public static readonly string VALNAME_LAUNCHER = "Launcher";
        public static readonly string VALNAME_LAUNCH_REFERENCE = "LaunchReference";
        public static readonly string VALNAME_LOGON_TICKET = "LogonTicket";
        public static readonly string VALNAME_LOGON_TICKET_TYPE = "LogonTicketType";
        public static readonly string VALNAME_LONG_COMMAND_LINE = "LongCommandLine";
        public static readonly string VALNAME_PASSWORD = "Password";
        public static readonly string VALNAME_PROXY_AUTO_CONFIG_URL = "ProxyAutoConfigURL";
        public static readonly string VALNAME_PROXY_HOST = "ProxyHost";
        public static readonly string VALNAME_PROXY_TYPE = "ProxyType";
        public static readonly string VALNAME_RTWI_MODE = "RTWIMode";
        public static readonly string VALNAME_SCREEN_PERCENT = "ScreenPercent";
        public static readonly string VALNAME_SECURE_CHANNEL_PROTOCOL = "SecureChannelProtocol";
        public static readonly string VALNAME_SESSIONSHARING_KEY = "SessionSharingKey";
        public static readonly string VALNAME_SPECIAL_FOLDER_REDIRECTION = "SpecialFolderRedirection";
        public static readonly string VALNAME_SSL_CIPHERS = "SSLCiphers";
        public static readonly string VALNAME_SSL_ENABLE = "SSLEnable";
        public static readonly string VALNAME_SSL_PROXY_HOST = "SSLProxyHost";
        public static readonly string VALNAME_SSPI_ENABLED = "SSPIEnabled";
        public static readonly string VALNAME_TITLE = "Title";
        public static readonly string VALNAME_TRANSPARENT_KEY_PASSTHROUGH = "TransparentKeyPassthrough";
        public static readonly string VALNAME_TRANSPORT_DRIVER = "TransportDriver";
        public static readonly string VALNAME_TRANSPORT_RECONNECT_ENABLED = "TransportReconnectEnabled";
        public static readonly string VALNAME_TWI_DISABLE_SESSION_SHARING = "TWIDisableSessionSharing";
        public static readonly string VALNAME_TWI_MODE = "TWIMode";
        public static readonly string VALNAME_USERNAME = "UserName";
        public static readonly string VALNAME_USE_LOCAL_USER_AND_PASSWORD = "UseLocalUserAndPassword";
        public static readonly string VALNAME_VIRTUAL_COM_PORT = "VirtualCOMPort";
        public static readonly string VALNAME_VSL_ALLOWED = "VSLAllowed";
        public static readonly string VALNAME_WEB_SOCKET_PORT = "WebSocketPort";
        /// <summary>
        /// Fixed texts written as values rather than as keys; they are also in alphabetical order.
        /// </summary>
        public static readonly string VALUE_AUDIO_HIGH_QUALITY = "AudioHighQuality";
        public static readonly string VALUE_AUDIO_LOW_QUALITY = "AudioLowQuality";
        public static readonly string VALUE_AUDIO_MEDIUM_QUALITY = "AudioMediumQuality";
        public static readonly string VALUE_BROWSER_PROTOCOL_HTTPONTCP = "BrowserProtocolHTTPOnTCP";
        public static readonly string VALUE_CONNECTION_BAR_ENABLED = "ConnectionBarEnabled";
        /// <summary>
        /// The EncryptionLevel texts and the SessionKeyEnc texts further down are separate families
        /// and are not interchangeable.
        /// </summary>
        public static readonly string VALUE_ENCRYPTION_LEVEL_RC5_128 = "EncryptionLevelRC5-128";
        public static readonly string VALUE_ENCRYPTION_LEVEL_RC5_40 = "EncryptionLevelRC5-40";
        public static readonly string VALUE_ENCRYPTION_LEVEL_RC5_56 = "EncryptionLevelRC5-56";
        public static readonly string VALUE_ENCRYPTION_LEVEL_RC5_AUTH = "EncryptionLevelRC5Auth";
        public static readonly string VALUE_FULL_SCREEN = "FullScreen";
        public static readonly string VALUE_HTTP_BROWSER_ADDRESS_DISABLE = "HTTPBrowserAddressDisable";
        public static readonly string VALUE_ICA_SOCKS_PROTOCOL_VERSION = "ICASocksProtocolVersion";
        public static readonly string VALUE_KEYPASSTHROUGH_FULLSCREENONLY = "KeypassthroughFullScreenOnly";
        public static readonly string VALUE_KEYPASSTHROUGH_LOCAL = "KeypassthroughLocal";
        public static readonly string VALUE_KEYPASSTHROUGH_REMOTE = "KeypassthroughRemote";
        /// <summary>
        /// VALUE_ON and VALUE_OFF are the only texts that boolToIcaConstant writes and parseOnOff
        /// accepts; changing either one changes both directions.
        /// </summary>
        public static readonly string VALUE_OFF = "Off";
        public static readonly string VALUE_ON = "On";
        public static readonly string VALUE_PROXY_AUTO = "ProxyAuto";
        public static readonly string VALUE_PROXY_HTTPS = "ProxyHTTPS";
        public static readonly string VALUE_PROXY_NONE = "ProxyNone";
        public static readonly string VALUE_PROXY_SCRIPT = "ProxyScript";
        public static readonly string VALUE_PROXY_SOCKS = "ProxySocks";
        public static readonly string VALUE_PROXY_WPAD = "ProxyWPAD";
        public static readonly string VALUE_RESTART_ENABLED = "RestartEnabled";
        public static readonly string VALUE_SECURE_CHANNEL_CIPHER_ALL = "SecureChannelCipherAll";
        public static readonly string VALUE_SECURE_CHANNEL_CIPHER_COM = "SecureChannelCipherCOM";
        public static readonly string VALUE_SECURE_CHANNEL_CIPHER_GOV = "SecureChannelCipherGOV";
        public static readonly string VALUE_SECURE_CHANNEL_PROTOCOL_DETECT = "SecureChannelProtocolDetect";
        public static readonly string VALUE_SECURE_CHANNEL_PROTOCOL_SSL = "SecureChannelProtocolSSL";
        public static readonly string VALUE_SECURE_CHANNEL_PROTOCOL_TLS = "SecureChannelProtocolTLS";
        /// <summary>
        /// The SessionKeyAudio texts are a family of their own, apart from the AudioHighQuality,
        /// AudioLowQuality and AudioMediumQuality texts above.
        /// </summary>
        public static readonly string VALUE_SESSION_KEY_AUDIO_HIGH = "SessionKeyAudioHigh";
        public static readonly string VALUE_SESSION_KEY_AUDIO_LOW = "SessionKeyAudioLow";
        public static readonly string VALUE_SESSION_KEY_AUDIO_MEDIUM = "SessionKeyAudioMedium";
        public static readonly string VALUE_SESSION_KEY_AUDIO_OFF = "SessionKeyAudioOff";
        public static readonly string VALUE_SESSION_KEY_ENC_BASIC = "SessionKeyEncBasic";
        public static readonly string VALUE_SESSION_KEY_ENC_RC5_128 = "SessionKeyEncRC5-128";
        public static readonly string VALUE_SESSION_KEY_ENC_RC5_40 = "SessionKeyEncRC5-40";
        public static readonly string VALUE_SESSION_KEY_ENC_RC5_56 = "SessionKeyEncRC5-56";
        public static readonly string VALUE_SESSION_KEY_ENC_RC5_LOGIN = "SessionKeyEncRC5Login";
        public static readonly string VALUE_TRANSPORT_DRIVER_TCPIP = "TransportDriverTCPIP";

        /// <summary>
        /// VALUE_ON or VALUE_OFF for a set value; valueIfNull when the value is not set.
        /// </summary>
        public static string boolToIcaConstant(bool? value, string valueIfNull = null)
        {
            // For example, true gives "On", false gives "Off", and null gives null unless a
            // default such as "Off" is passed. parseOnOff reads back the bool it got, and also
            // null when valueIfNull is null or is neither On nor Off.
            return value.HasValue ? (value.Value ? VALUE_ON : VALUE_OFF) : valueIfNull;
        }

        /// <summary>
        /// True for VALUE_ON and false for VALUE_OFF, in any case; null for anything else.
        /// </summary>
        public static bool? parseOnOff(string value)
        {
            // The comparison ignores case but not surrounding spaces, so "ON" gives true and " On"
            // gives null. A null value makes both Equals calls false, so it gives null rather than
            // an exception.
            if (VALUE_ON.Equals(value, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            if (VALUE_OFF.Equals(value, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            // Anything else, such as "Yes" or an empty string, gives null, so callers can tell a
            // missing or odd value from an explicit "Off".
            return null;
        }
    }
}
