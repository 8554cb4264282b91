/*
 * Adds typed get/set extension methods on Resource for MPS attributes, each pair keyed by one
 * MPSAttributeName constant. Single-valued attributes go through the generic GetAttributeValue and
 * SetAttributeValue helpers. Multi-valued ones go through GetAttributeValues and
 * SetAttributeValues. Getters hand the helper a fallback argument: null for strings, nullable and
 * object types, and false for plain bool. AppendAccessClientType alone skips the helpers and edits
 * the resource's indexer directly. The class holds no state of its own.
 */
using System.Collections.Generic;
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.core;
using com.obrotro.wing;
using com.obrotro.authentication.tokens;
using com.obrotro.wing.types;

namespace InternalAPI.MPSSourceApi
{
    public static class MPSResourceExtensions
    {
        /// <summary>
        /// Null is passed as the fallback argument, as in every string getter here, so callers
        /// should be ready for a null result.
        /// </summary>
        public static string GetRadeExtraCmdLine(this Resource resource)
        {
            return resource.GetAttributeValue<string>(MPSAttributeName.RADE_EXTRA_CMD_LINE, null);
        }

        /// <summary>
        /// Nothing is trimmed or checked in this layer; whatever string is given, null included,
        /// goes straight to SetAttributeValue.
        /// </summary>
        public static void SetRadeExtraCmdLine(this Resource resource, string value)
        {
            resource.SetAttributeValue(MPSAttributeName.RADE_EXTRA_CMD_LINE, value);
        }
        
        /// <summary>
        /// The level is kept as plain text and is not parsed or limited to a set of values here.
        /// </summary>
        public static string GetRadeRunSaferLevel(this Resource resource)
        {
            return resource.GetAttributeValue<string>(MPSAttributeName.RADE_RUN_SAFER_LEVEL, null);
        }

        public static void SetRadeRunSaferLevel(this Resource resource, string value)
        {
            resource.SetAttributeValue(MPSAttributeName.RADE_RUN_SAFER_LEVEL, value);
        }

        public static string GetRadeInitialApp(this Resource resource)
        {
            return resource.GetAttributeValue<string>(MPSAttributeName.RADE_INITIAL_APP, null);
        }

        public static void SetRadeInitialApp(this Resource resource, string value)
        {
            resource.SetAttributeValue(MPSAttributeName.RADE_INITIAL_APP, value);
        }

        /// <summary>
        /// Publisher name is a free string under PUBLISHER_NAME with the usual null fallback.
        /// </summary>
        public static string GetPublisherName(this Resource resource)
        {
            return resource.GetAttributeValue<string>(MPSAttributeName.PUBLISHER_NAME, null);
        }

        public static void SetPublisherName(this Resource resource, string value)
        {
            resource.SetAttributeValue(MPSAttributeName.PUBLISHER_NAME, value);
        }

        /// <summary>
        /// With a false fallback and a plain bool return, this getter cannot tell an unset flag
        /// from a stored false, unlike the bool? getters further down.
        /// </summary>
        public static bool GetInitialAppResourceAggregated(this Resource resource)
        {
            return resource.GetAttributeValue<bool>(MPSAttributeName.INITIAL_APP_RESOURCE_AGGREGATED, false);
        }

        public static void SetInitialAppResourceAggregated(this Resource resource, bool value)
        {
            resource.SetAttributeValue(MPSAttributeName.INITIAL_APP_RESOURCE_AGGREGATED, value);
        }

        /// <summary>
        /// The resource id and the aggregated flag above sit under separate keys, and nothing in
        /// this class checks one against the other.
        /// </summary>
        public static string GetInitialAppResourceId(this Resource resource)
        {
            return resource.GetAttributeValue<string>(MPSAttributeName.INITIAL_APP_RESOURCE_ID, null);
        }

        public static void SetInitialAppResourceId(this Resource resource, string value)
        {
            resource.SetAttributeValue(MPSAttributeName.INITIAL_APP_RESOURCE_ID, value);
        }

        /// <summary>
        /// This is a multi-valued read: GetAttributeValues takes no fallback argument and yields a
        /// FileType array.
        /// </summary>
        public static FileType[] GetFileTypes(this Resource resource)
        {
            return resource.GetAttributeValues<FileType>(MPSAttributeName.PLAYS_FILE_TYPE);
        }

        /// <summary>
        /// Unlike the other multi-valued setters here, this one takes a FileType array rather than
        /// IEnumerable, so a caller holding a List must convert it first.
        /// </summary>
        public static void SetFileTypes(this Resource resource, FileType[] values)
        {
            resource.SetAttributeValues(MPSAttributeName.PLAYS_FILE_TYPE, values);
        }

        /// <summary>
        /// Extensions come back as a string array, while the setter below accepts any
        /// IEnumerable&lt;string&gt;, such as a List.
        /// </summary>
        public static string[] GetPlaysFileExtensions(this Resource resource) {
            return resource.GetAttributeValues<string>(MPSAttributeName.PLAYS_FILE_EXTENSION);
        }

        public static void SetPlaysFileExtensions(this Resource resource, IEnumerable<string> values)
        {
            resource.SetAttributeValues(MPSAttributeName.PLAYS_FILE_EXTENSION, values);
        }

        /// <summary>
        /// MIME types, file extensions and file types are three independent keys; setting one
        /// leaves the others untouched.
        /// </summary>
        public static string[] GetPlaysMimetypes(this Resource resource)
        {
            return resource.GetAttributeValues<string>(MPSAttributeName.PLAYS_MIME_TYPE);
        }

        public static void SetPlaysMimetypes(this Resource resource, IEnumerable<string> values)
        {
            resource.SetAttributeValues(MPSAttributeName.PLAYS_MIME_TYPE, values);
        }

        /// <summary>
        /// Uses int? with a null fallback, so "no sequence number" stays distinct from a stored 0.
        /// </summary>
        public static int? GetSequenceNumber(this Resource resource)
        {
            return resource.GetAttributeValue<int?>(MPSAttributeName.SEQUENCE_NUMBER, null);
        }

        public static void SetSequenceNumber(this Resource resource, int? value)
        {
            resource.SetAttributeValue(MPSAttributeName.SEQUENCE_NUMBER, value);
        }

        /// <summary>
        /// Server type is a free string with a null fallback.
        /// </summary>
        public static string GetServerType(this Resource resource)
        {
            return resource.GetAttributeValue<string>(MPSAttributeName.SERVER_TYPE, null);
        }

        public static void SetServerType(this Resource resource, string value)
        {
            resource.SetAttributeValue(MPSAttributeName.SERVER_TYPE, value);
        }

        /// <summary>
        /// Null is passed as the fallback, just as for ColorDepth, AppDisplaySize, AudioQuality,
        /// EncryptionLevel and DesktopAssignmentType below.
        /// </summary>
        public static StreamingLicenseType GetRadeLicenseType(this Resource resource)
        {
            return resource.GetAttributeValue<StreamingLicenseType>(MPSAttributeName.RADE_LICENSE_TYPE, null);
        }

        public static void SetRadeLicenseType(this Resource resource, StreamingLicenseType value)
        {
            resource.SetAttributeValue(MPSAttributeName.RADE_LICENSE_TYPE, value);
        }

        public static string GetRadeOfflineMode(this Resource resource)
        {
            return resource.GetAttributeValue<string>(MPSAttributeName.RADE_OFFLINE_MODE, null);
        }

        public static void SetRadeOfflineMode(this Resource resource, string value)
        {
            resource.SetAttributeValue(MPSAttributeName.RADE_OFFLINE_MODE, value);
        }

        /// <summary>
        /// The power-off flag uses a false fallback, so an unset value reads as false.
        /// </summary>
        public static bool GetDesktopCanPowerOff(this Resource resource)
        {
            return resource.GetAttributeValue<bool>(MPSAttributeName.DESKTOP_CAN_POWER_OFF, false);
        }

        public static void SetDesktopCanPowerOff(this Resource resource, bool value)
        {
            resource.SetAttributeValue(MPSAttributeName.DESKTOP_CAN_POWER_OFF, value);
        }

        /// <summary>
        /// Returns bool? with a null fallback, giving three results: null, true or false.
        /// </summary>
        public static bool? GetHasClientHostedApps(this Resource resource)
        {
            return resource.GetAttributeValue<bool?>(MPSAttributeName.HAS_CLIENT_HOSTED_APPS, null);
        }

        public static void SetHasClientHostedApps(this Resource resource, bool? value)
        {
            resource.SetAttributeValue(MPSAttributeName.HAS_CLIENT_HOSTED_APPS, value);
        }

        /// <summary>
        /// This is the same three-state bool? pattern as GetHasClientHostedApps.
        /// </summary>
        public static bool? GetUseConnectionBar(this Resource resource)
        {
            return resource.GetAttributeValue<bool?>(MPSAttributeName.USE_CONNECTION_BAR, null);
        }

        public static void SetUseConnectionBar(this Resource resource, bool? value)
        {
            resource.SetAttributeValue(MPSAttributeName.USE_CONNECTION_BAR, value);
        }

        /// <summary>
        /// This is the same three-state bool? pattern, keyed by USE_RTWIMODE.
        /// </summary>
        public static bool? GetUseRTWIMode(this Resource resource)
        {
            return resource.GetAttributeValue<bool?>(MPSAttributeName.USE_RTWIMODE, null);
        }

        public static void SetUseRTWIMode(this Resource resource, bool? value)
        {
            resource.SetAttributeValue(MPSAttributeName.USE_RTWIMODE, value);
        }

        /// <summary>
        /// Cookies are multi-valued: they are read back as a ClientCookie array and written from
        /// any IEnumerable.
        /// </summary>
        public static ClientCookie[] GetClientCookies(this Resource resource)
        {
            return resource.GetAttributeValues<ClientCookie>(MPSAttributeName.COOKIES);
        }

        public static void SetClientCookies(this Resource resource, IEnumerable<ClientCookie> value)
        {
            resource.SetAttributeValues(MPSAttributeName.COOKIES, value);
        }

        /// <summary>
        /// Returns the whole list of access client types; use AppendAccessClientType below to add
        /// one without rewriting the rest.
        /// </summary>
        public static ClientType[] GetAccessClientTypes(this Resource resource)
        {
            return resource.GetAttributeValues<ClientType>(MPSAttributeName.ACCESS_CLIENT);
        }

        public static void SetAccessClientTypes(this Resource resource, IEnumerable<ClientType> value)
        {
            resource.SetAttributeValues(MPSAttributeName.ACCESS_CLIENT,value);
        }

        /// <summary>
        /// Adds a single client type without going through SetAttributeValues. For example, with no
        /// stored entry the key gets a new list [value]; with [A] stored, the result is [A, value].
        /// Duplicates are not filtered, so appending A to [A] gives [A, A].
        /// </summary>
        public static void AppendAccessClientType(this Resource resource, ClientType value)
        {
            // The raw value is read through the resource indexer, not the typed helpers.
            var values = resource[MPSAttributeName.ACCESS_CLIENT];
            // The null check is needed because calling Add on a missing entry would throw
            // NullReferenceException.
            if (values == null)
            {
                // A new List<object> holding only this value is assigned back under ACCESS_CLIENT.
                resource[MPSAttributeName.ACCESS_CLIENT] = new List<object>() { value };
            }
            else
            {
                // This adds to the collection returned by the indexer and does not assign it back.
                values.Add(value);
            }
        }

        /// <summary>
        /// Colour depth is stored as a ColorDepth object with a null fallback.
        /// </summary>
        public static ColorDepth GetColorDepth(this Resource resource)
        {
            return resource.GetAttributeValue<ColorDepth>(MPSAttributeName.COLOR_DEPTH, null);
        }

        public static void SetColorDepth(this Resource resource, ColorDepth value)
        {
            resource.SetAttributeValue(MPSAttributeName.COLOR_DEPTH, value);
        }

        public static AppDisplaySize GetDisplaySize(this Resource resource)
        {
            return resource.GetAttributeValue<AppDisplaySize>(MPSAttributeName.APP_DISPLAY_SIZE, null);
        }

        public static void SetDisplaySize(this Resource resource, AppDisplaySize value)
        {
            resource.SetAttributeValue(MPSAttributeName.APP_DISPLAY_SIZE, value);
        }

        public static AudioQuality GetAudioQuality(this Resource resource)
        {
            return resource.GetAttributeValue<AudioQuality>(MPSAttributeName.AUDIO_QUALITY, null);
        }

        public static void SetAudioQuality(this Resource resource, AudioQuality value)
        {
            resource.SetAttributeValue(MPSAttributeName.AUDIO_QUALITY, value);
        }

        /// <summary>
        /// The getter name says EncryptionLevel, but the key is ENCRYPTION; keep the two in step if
        /// either is renamed.
        /// </summary>
        public static EncryptionLevel GetEncryptionLevel(this Resource resource)
        {
            return resource.GetAttributeValue<EncryptionLevel>(MPSAttributeName.ENCRYPTION, null);
        }

        public static void SetEncryptionLevel(this Resource resource, EncryptionLevel value)
        {
            resource.SetAttributeValue(MPSAttributeName.ENCRYPTION, value);
        }

        /// <summary>
        /// SSL reads as false when no value comes back from the helper's fallback path.
        /// </summary>
        public static bool GetSslEnabled(this Resource resource)
        {
            return resource.GetAttributeValue<bool>(MPSAttributeName.SSL_ENABLED, false);
        }

        public static void SetSslEnabled(this Resource resource, bool value)
        {
            resource.SetAttributeValue(MPSAttributeName.SSL_ENABLED, value);
        }

        /// <summary>
        /// This is a plain bool with a false fallback, separate from the FOLDER_HAS_DESKTOP key.
        /// </summary>
        public static bool GetAppIsDesktop(this Resource resource)
        {
            return resource.GetAttributeValue<bool>(MPSAttributeName.APP_IS_DESKTOP, false);
        }

        public static void SetAppIsDesktop(this Resource resource, bool value)
        {
            resource.SetAttributeValue(MPSAttributeName.APP_IS_DESKTOP, value);
        }

        /// <summary>
        /// Session resource type is a plain string, and nothing here checks it against the
        /// MPSResourceType constants.
        /// </summary>
        public static void SetSessionResourceType(this Resource resource, string value)
        {
            resource.SetAttributeValue(MPSAttributeName.SESSION_RESOURCE_TYPE, value);
        }

        public static string GetSessionResourceType(this Resource resource)
        {
            return resource.GetAttributeValue<string>(MPSAttributeName.SESSION_RESOURCE_TYPE, null);
        }

        public static string GetDesktopHostName(this Resource resource)
        {
            return resource.GetAttributeValue<string>(MPSAttributeName.DESKTOP_HOST_NAME, null);
        }

        public static void SetDesktopHostName(this Resource resource, string value)
        {
            resource.SetAttributeValue(MPSAttributeName.DESKTOP_HOST_NAME, value);
        }

        /// <summary>
        /// Assignment type follows the same null-fallback object pattern as the other typed
        /// getters.
        /// </summary>
        public static DesktopAssignmentType GetDesktopAssignmentType(this Resource resource)
        {
            return resource.GetAttributeValue<DesktopAssignmentType>(MPSAttributeName.DESKTOP_ASSIGNMENT_TYPE, null);
        }

        public static void SetDesktopAssignmentType(this Resource resource, DesktopAssignmentType value)
        {
            resource.SetAttributeValue(MPSAttributeName.DESKTOP_ASSIGNMENT_TYPE, value);
        }

        /// <summary>
        /// Remote access reads as false through the fallback when the helper supplies it.
        /// </summary>
        public static bool GetRemoteAccessEnabled(this Resource resource)
        {
            return resource.GetAttributeValue<bool>(MPSAttributeName.REMOTE_ACCESS_ENABLED, false);
        }

        public static void SetRemoteAccessEnabled(this Resource resource, bool value)
        {
            resource.SetAttributeValue(MPSAttributeName.REMOTE_ACCESS_ENABLED, value);
        }

        /// <summary>
        /// Host id and its type sit under separate keys, so setting one leaves the other as it was.
        /// </summary>
        public static string GetHostId(this Resource resource)
        {
            return resource.GetAttributeValue<string>(MPSAttributeName.HOST_ID, null);
        }

        public static void SetHostId(this Resource resource, string value)
        {
            resource.SetAttributeValue(MPSAttributeName.HOST_ID, value);
        }

        public static string GetHostIdType(this Resource resource)
        {
            return resource.GetAttributeValue<string>(MPSAttributeName.HOST_ID_TYPE, null);
        }

        public static void SetHostIdType(this Resource resource, string value)
        {
            resource.SetAttributeValue(MPSAttributeName.HOST_ID_TYPE, value);
        }

        public static string GetSessionId(this Resource resource)
        {
            return resource.GetAttributeValue<string>(MPSAttributeName.SESSION_ID, null);
        }

        public static void SetSessionId(this Resource resource, string value)
        {
            resource.SetAttributeValue(MPSAttributeName.SESSION_ID, value);
        }

        /// <summary>
        /// Session state is kept as a free string; nothing here limits it to the MPSSessionState
        /// values.
        /// </summary>
        public static string GetSessionState(this Resource resource)
        {
            return resource.GetAttributeValue<string>(MPSAttributeName.SESSION_STATE, null);
        }

        public static void SetSessionState(this Resource resource, string value)
        {
            resource.SetAttributeValue(MPSAttributeName.SESSION_STATE, value);
        }

        /// <summary>
        /// Show-on-desktop uses a plain bool with a false fallback.
        /// </summary>
        public static bool GetShowOnDesktop(this Resource resource)
        {
            return resource.GetAttributeValue<bool>(MPSAttributeName.SHOW_ON_DESKTOP, false);
        }

        public static void SetShowOnDesktop(this Resource resource, bool value)
        {
            resource.SetAttributeValue(MPSAttributeName.SHOW_ON_DESKTOP, value);
        }

        /// <summary>
        /// The StartMenu show flag, root and path are three independent keys; the flag does not
        /// clear or require the other two.
        /// </summary>
        public static bool GetStartMenuShow(this Resource resource)
        {
            return resource.GetAttributeValue<bool>(MPSAttributeName.START_MENU_SHOW, false);
        }

        public static void SetStartMenuShow(this Resource resource, bool value)
        {
            resource.SetAttributeValue(MPSAttributeName.START_MENU_SHOW, value);
        }

        public static string GetStartMenuRoot(this Resource resource)
        {
            return resource.GetAttributeValue<string>(MPSAttributeName.START_MENU_ROOT, null);
        }

        public static void SetStartMenuRoot(this Resource resource, string value)
        {
            resource.SetAttributeValue(MPSAttributeName.START_MENU_ROOT, value);
        }

        public static string GetStartMenuPath(this Resource resource)
        {
            return resource.GetAttributeValue<string>(MPSAttributeName.START_MENU_PATH, null);
        }

        /// <summary>
        /// The path is stored as given, with no joining to the root value.
        /// </summary>
        public static void SetStartMenuPath(this Resource resource, string value)
        {
            resource.SetAttributeValue(MPSAttributeName.START_MENU_PATH, value);
        }
   }
}
