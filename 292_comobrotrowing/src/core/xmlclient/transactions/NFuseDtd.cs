/*
 * Defines the text values of the NFuse XML protocol: the protocol version and the fixed strings
 * that go into request attributes or are matched in responses. NFuseProtocolTransaction builds its
 * marshaller from currentVersionMajor and currentVersionMinor. Its error handling matches incoming
 * remedy hints against RemedyHint_restart_desktop. Most members are const, so their text is copied
 * into calling code when that code is compiled. The encryption values are static readonly instead,
 * because they are computed when the type is first used. Values are compared as exact strings, so
 * case matters: "True" would not match "true".
 */
using System;
using com.obrotro.wing.types;

namespace com.obrotro.wing.core.xmlclient.transactions
{
    /// <summary>
    /// Holds no state. Every member is a const or static readonly field, so callers reach them
    /// through the type name.
    /// </summary>
    public class NFuseDtd
    {
        /// <summary>
        /// Together these give protocol version 5.5, which getProtocolMarshaller passes to
        /// NFuseProtocolMarshaller. Because they are const, assemblies that read them keep the old
        /// numbers until they are recompiled.
        /// </summary>
        public const int currentVersionMajor = 5;
        public const int currentVersionMinor = 5;

        /// <summary>
        /// Allowed address-type attribute values. Nothing shown checks a caller's address type
        /// against this list before it is sent.
        /// </summary>
        public const String Addresstype_no_change = "no-change";
        public const String Addresstype_dot = "dot";
        public const String Addresstype_dns = "dns";
        public const String Addresstype_dot_port = "dot-port";
        public const String Addresstype_dns_port = "dns-port";
        public const String Addresstype_port = "port";
        public const String Addresstype_uri = "uri";


        /// <summary>
        /// Boolean-valued attributes travel as the lowercase strings "true" and "false", not as XML
        /// booleans. The same pairs recur below for start menu, settings, file types, password
        /// warnings and the minimum flags.
        /// </summary>
        public const String AppOnDesktop_value_true = "true";
        public const String AppOnDesktop_value_false = "false";


        public const String AppInStartmenu_value_true = "true";
        public const String AppInStartmenu_value_false = "false";


        public const String CGPAddress_wildcard = "*";


        /// <summary>
        /// Client type values. "all" also appears among the server types, so the same text can mean
        /// different things depending on the attribute it fills.
        /// </summary>
        public const String ClientType_ica30 = "ica30";
        public const String ClientType_rade = "rade";
        public const String ClientType_rdp = "rdp";
        public const String ClientType_viewsoft = "viewsoft";
        public const String ClientType_content = "content";
        public const String ClientType_all = "all";


        public const String ConnectionType_tcp = "tcp";
        public const String ConnectionType_ssl = "ssl";
        public const String ConnectionType_socks = "socks";
        public const String ConnectionType_http_tunnel = "http-tunnel";


        /// <summary>
        /// Credential types are uppercase ("UPN", "SAM", "SID"), unlike the lowercase, hyphenated
        /// form used by most other groups here.
        /// </summary>
        public const String Credentials_type_upn = "UPN";
        public const String Credentials_type_sam = "SAM";
        public const String Credentials_type_sid = "SID";


        /// <summary>
        /// DataType_value_app and AppDataType_app are both "app". They belong to different
        /// attributes and are not interchangeable just because their text matches.
        /// </summary>
        public const String DataType_value_app = "app";
        public const String DataType_value_server = "server";


        public const String AppDataType_app = "app";
        public const String AppDataType_session = "session";


        public const String DesktopAssignmentType_assigned = "assigned";
        public const String DesktopAssignmentType_shared = "shared";
        public const String DesktopAssignmentType_assign_on_first_use = "assign-on-first-use";


        /// <summary>
        /// Detail names a request can ask for. "all" is listed alongside the individual names.
        /// </summary>
        public const String DesiredDetails_defaults = "defaults";
        public const String DesiredDetails_icon = "icon";
        public const String DesiredDetails_accessList = "access-list";
        public const String DesiredDetails_fileType = "file-type";
        public const String DesiredDetails_radeOfflineMode = "rade-offline-mode";
        public const String DesiredDetails_permissions = "permissions";
        public const String DesiredDetails_fullIconData = "full-icon-data";
        public const String DesiredDetails_fullIconHash = "full-icon-hash";
        public const String DesiredDetails_desktopInfo = "desktop-info";
        public const String DesiredDetails_all = "all";


        public const String DesiredInfo_userIdentity = "user-identity";


        public const String Domain_type_NT = "NT";
        public const String Domain_type_NDS = "NDS";
        public const String Domain_type_UNIX = "UNIX";


        /// <summary>
        /// These use static readonly rather than const because their text comes from
        /// EncryptionLevel.ToString() when the type is initialised. They therefore cannot appear in
        /// switch cases or attribute arguments, and they follow whatever text EncryptionLevel
        /// produces. Encryption_SSL is a literal but is declared readonly to match.
        /// </summary>
        public static readonly String Encryption_basic = EncryptionLevel.BASIC.ToString();
        public static readonly String Encryption_rc5_login = EncryptionLevel.RC5_LOGIN.ToString();
        public static readonly String Encryption_rc5_40 = EncryptionLevel.RC5_40.ToString();
        public static readonly String Encryption_rc5_56 = EncryptionLevel.RC5_56.ToString();
        public static readonly String Encryption_rc5_128 = EncryptionLevel.RC5_128.ToString();
        public static readonly String Encryption_SSL = "SSL";
        public const String Encryption_minimum_true = "true";
        public const String Encryption_minimum_false = "false";


        /// <summary>
        /// Error identifiers carried by NFuse error responses. Machine-control responses are
        /// checked against MachineControlDtd's own error identifiers, not these.
        /// </summary>
        public const String ErrorId_account_disabled = "account-disabled";
        public const String ErrorId_account_locked_out = "account-locked-out";
        public const String ErrorId_active_session_limit_reached = "active-session-limit-reached";
        public const String ErrorId_bad_request = "bad-request";
        public const String ErrorId_connection_refused = "connection-refused";
        public const String ErrorId_disallowed = "disallowed";
        public const String ErrorId_expired_credentials = "expired-credentials";
        public const String ErrorId_failed_credentials = "failed-credentials";
        public const String ErrorId_host_unreachable = "host-unreachable";
        public const String ErrorId_invalid_logon_hours = "invalid-logon-hours";
        public const String ErrorId_mfserver_overloaded = "mfserver-overloaded";
        public const String ErrorId_must_change_credentials = "must-change-credentials";
        public const String ErrorId_no_alt_address = "no-alt-address";
        public const String ErrorId_no_available_workstation = "no-available-workstation";
        public const String ErrorId_no_server = "no-server";
        public const String ErrorId_not_found = "not-found";
        public const String ErrorId_not_licensed = "not-licensed";
        public const String ErrorId_not_trusted = "not-trusted";
        public const String ErrorId_parser_error = "parser-error";
        public const String ErrorId_resource_unavailable = "resource-unavailable";
        public const String ErrorId_retry_required = "retry-required";
        public const String ErrorId_service_unavailable = "service-unavailable";
        public const String ErrorId_sid_enumeration_denied = "sid-enumeration-denied";
        public const String ErrorId_sid_enumeration_failed = "sid-enumeration-failed";
        public const String ErrorId_ticketing_disabled = "ticketing-disabled";
        public const String ErrorId_unspecified = "unspecified";
        public const String ErrorId_unsupported_address_type = "unsupported-address-type";
        public const String ErrorId_unsupported_client_type = "unsupported-client-type";
        public const String ErrorId_version_mismatch = "version-mismatch";
        public const String ErrorId_workstation_in_maintenance = "workstation-in-maintenance";


        public const String IconFormat_raw = "raw";


        /// <summary>
        /// Possible values of the type on an MPS error. createErrorInfoFromResponse copies that
        /// type into InternalErrorType without checking it against these values.
        /// </summary>
        public const String MPSError_type_IMA = "IMA";
        public const String MPSError_type_MFU = "MFU";


        public const String Flags_alt_addr = "alt-addr";
        public const String Flags_no_load_bias = "no-load-bias";
        public const String Flags_multi_addr = "multi-addr";


        /// <summary>
        /// Password encoding names. They are sent as text, so the spelling must match exactly.
        /// </summary>
        public const String Password_encoding_cleartext = "cleartext";
        public const String Password_encoding_ctx1 = "ctx1";
        public const String Password_encoding_rsa56 = "rsa56";
        public const String Password_encoding_rsa128 = "rsa128";


        public const String PermissionId_machine_poweroff = "machine-poweroff";


        /// <summary>
        /// The only remedy hint createErrorInfoFromResponse recognises. A response carrying it gets
        /// ErrorResolution.RESTART_DESKTOP as its suggested resolution.
        /// </summary>
        public const String RemedyHint_restart_desktop = "restart-desktop";


        public const String Settings_appisdisabled_true = "true";
        public const String Settings_appisdisabled_false = "false";


        public const String Settings_appisdesktop_true = "true";
        public const String Settings_appisdesktop_false = "false";


        public const String FileType_isdefault_true = "true";
        public const String FileType_isdefault_false = "false";


        public const String FileType_overwrite_true = "true";
        public const String FileType_overwrite_false = "false";


        public const String Scope_traverse_onelevel = "onelevel";
        public const String Scope_traverse_subtree = "subtree";


        public const String ServerAddress_protocol_ipv4 = "ipv4";
        public const String ServerAddress_protocol_ipv6 = "ipv6";


        public const String ServerType_win32 = "win32";
        public const String ServerType_videoframe = "videoframe";
        public const String ServerType_x = "x";
        public const String ServerType_java = "java";
        public const String ServerType_viewsoft = "viewsoft";
        public const String ServerType_all = "all";


        public const String ShowPasswordExpiryWarning_value_true = "true";
        public const String ShowPasswordExpiryWarning_value_false = "false";


        /// <summary>
        /// The sound and video groups share the same values: "none", "basic" and true/false minimum
        /// flags.
        /// </summary>
        public const String SoundType_none = "none";
        public const String SoundType_basic = "basic";
        public const String SoundType_minimum_true = "true";
        public const String SoundType_minimum_false = "false";


        public const String VideoType_none = "none";
        public const String VideoType_basic = "basic";
        public const String VideoType_minimum_true = "true";
        public const String VideoType_minimum_false = "false";


        public const String WinType_pixels = "pixels";
        public const String WinType_percent = "percent";
        public const String WinType_seamless = "seamless";
        public const String WinType_fullscreen = "fullscreen";


        /// <summary>
        /// Offline-mode and license-type values. Several are hyphenated compounds that must be sent
        /// exactly as written.
        /// </summary>
        public const String RadeOfflineMode_none = "none";
        public const String RadeOfflineMode_immediate = "immediate";
        public const String RadeOfflineMode_launch = "launch";

        public const String RadeLicenseType_online = "online";
        public const String RadeLicenseType_offline = "offline";
        public const String RadeLicenseType_online_streaming = "online-streaming";
        public const String RadeLicenseType_offline_streaming = "offline-streaming";
    }
}
