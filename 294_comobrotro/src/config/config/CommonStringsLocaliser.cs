/*
 * Builds the text of configuration error messages from named entries of the ConfigResources
 * resource class. Methods without parameters return the stored entry as it is. Methods that take
 * one or two strings pass them to String.Format, which puts the first into the {0} placeholder of
 * the stored template and the second into {1}. There is no state, so calls need no order and do
 * not affect one another.
 */
using PublicAPI.Properties;
using System;

namespace config.config
{
     /// <summary>
     /// A static class with no fields: every method is a single lookup or a single lookup plus
     /// format, so callers can build a message wherever validation fails without creating anything
     /// first.
     /// </summary>
     public static class CommonStringsLocaliser
    {
        public static string GetUnknownBandwidthProfileMessage(string profileName)
        {
            // profileName fills {0}. String.Format writes a null argument as an empty string. It
            // throws FormatException if the template names an index above 0, because only one
            // argument is supplied.
            return String.Format(ConfigResources.UnknownBandwidthProfile, profileName);
        }

        public static string GetBootstrapLoadErrorMessage()
        {
            // The entry is returned with no formatting step, so any brace characters in the stored
            // text reach the caller unchanged instead of being read as placeholders.
            return ConfigResources.BootstrapLoadError;
        }

        public static string GetNullSettingsMessage()
        {
            return ConfigResources.NullSettings;
        }

        /// <summary>
        /// Parameterless methods like this one cannot name the offending value. The message text
        /// alone must say which setting failed.
        /// </summary>
        public static string GetInvalidServerCommunicationAttemptsMessage()
        {
            return ConfigResources.InvalidServerCommunicationAttempts;
        }

        public static string GetInvalidAlternateAddressMessage(string useAa)
        {
            // useAa fills {0}. For example, if the template reads "bad value {0}" and useAa is
            // "maybe", the result is "bad value maybe".
            return String.Format(ConfigResources.InvalidAlternateAddress, useAa);
        }

        public static string GetClientAddressMapErrorMessage()
        {
            return ConfigResources.ClientAddressMapError;
        }

        public static string GetNoServerAddressMapMessage()
        {
            return ConfigResources.NoServerAddressMap;
        }

        public static string GetUnrecognizedConnRouteMessage()
        {
            return ConfigResources.UnrecognizedConnRoute;
        }

        public static string GetInvalidSubnetMessage()
        {
            return ConfigResources.InvalidSubnet;
        }

        public static string GetClientProxyMapErrorMessage()
        {
            return ConfigResources.ClientProxyMapError;
        }

        public static string GetNoProxyAddressMessage()
        {
            return ConfigResources.NoProxyAddress;
        }

        public static string GetUnrecognizedAuthMethodMessage(string s)
        {
            // s is the unrecognised value and is shown at {0}.
            return String.Format(ConfigResources.UnrecognizedAuthMethod,s);
        }

        public static string GetInvalidLogIntervalFormatMessage()
        {
            return ConfigResources.InvalidLogIntervalFormat;
        }

        public static string GetInvalidLogLimitFormatMessage()
        {
            return ConfigResources.InvalidLogLimitFormat;
        }

        public static string GetInvalidLogIntervalMessage()
        {
            return ConfigResources.InvalidLogInterval;
        }

        public static string GetInvalidLogLimitMessage()
        {
            return ConfigResources.InvalidLogLimit;
        }

        public static string GetNoSGServerAndPortMessage()
        {
            return ConfigResources.NoSGServerAndPort;
        }

        public static string GetInvalidSGPortMessage()
        {
            return ConfigResources.InvalidSGPort;
        }

        /// <summary>
        /// Many settings come in pairs: a No… method reports that a value is absent and takes no
        /// argument. The matching Invalid… method below takes the value that was present but
        /// rejected, so it can be shown.
        /// </summary>
        public static string GetNoStaurlMessage()
        {
            return ConfigResources.NoSTAURL;
        }

        public static string GetInvalidStaurlMessage(string staUrl)
        {
            // staUrl is inserted as plain text into {0}. It is not parsed or checked here, so any
            // string, including an empty one, ends up in the message.
            return String.Format(ConfigResources.InvalidSTAURL, staUrl);
        }

        public static string GetInvalidBypassDurationMessage()
        {
            return ConfigResources.InvalidBypassDuration;
        }

        public static string GetInvalidPasswordIntegrationMessage()
        {
            return ConfigResources.InvalidPasswordIntegration;
        }

        public static string GetMissingParametersMessage()
        {
            return ConfigResources.MissingParameters;
        }

        public static string GetInvalidTimeoutMessage()
        {
            return ConfigResources.InvalidTimeout;
        }

        public static string GetNoRadiusServerMessage()
        {
            return ConfigResources.NoRadiusServer;
        }

        public static string GetNoNdsTreeNameMessage()
        {
            return ConfigResources.NoNDSTreeName;
        }

        public static string GetUnrecognizedLoginTypeMessage()
        {
            return ConfigResources.UnrecognizedLoginType;
        }

        public static string GetNoAddressConditionMessage()
        {
            return ConfigResources.NoAddressCondition;
        }

        public static string GetInvalidAddressConditionMessage(string str)
        {
            // str is the rejected condition text, placed at {0}.
            return String.Format(ConfigResources.InvalidAddressCondition, str);
        }

        public static string GetNoAddressTranslationMapMessage()
        {
            return ConfigResources.NoAddressTranslationMap;
        }

        public static string GetInvalidAddressTranslationMapMessage(string str)
        {

            // str fills {0} of InvalidAddressTranslationMap. The blank line before it has no
            // effect.
            return String.Format(ConfigResources.InvalidAddressTranslationMap, str);
        }

        public static string GetNoAddressTypeMessage()
        {
            return ConfigResources.NoAddressType;
        }

        public static string GetInvalidAddressTypeMessage(string str)
        {
            return String.Format(ConfigResources.InvalidAddressType, str);
        }

        public static string GetNoSslConnModeMessage()
        {

            return ConfigResources.NoSSLConnMode;
        }

        public static string GetInvalidSslConnModeMessage(string str)
        {
            // str fills {0} of InvalidSSLConnMode. The paired GetNoSslConnModeMessage above
            // returns its entry unformatted.
            return String.Format(ConfigResources.InvalidSSLConnMode, str);
        }

        public static string GetNoProxyTypeMessage()
        {
            return ConfigResources.NoProxyType;
        }

        public static string GetInvalidProxyTypeMessage(string str)
        {
            return String.Format(ConfigResources.InvalidProxyType, str);
        }

        public static string GetNoJavaPackageMessage()
        {
            return ConfigResources.NoJavaPackage;
        }

        /// <summary>
        /// Unlike most Invalid… methods, this one takes no argument, so the rejected package value
        /// is not part of the message.
        /// </summary>
        public static string GetInvalidJavaPackageMessage()
        {
            return ConfigResources.InvalidJavaPackage;
        }

        public static string GetNoKeyPassthroughOptionMessage()
        {
            return ConfigResources.NoKeyPassthroughOption;
        }

        public static string GetInvalidKeyPassthroughOptionMessage(string str)
        {
            return String.Format(ConfigResources.InvalidKeyPassthroughOption, str);
        }

        public static string GetInvalidClientSettingsMessage()
        {
            return ConfigResources.InvalidClientSettings;
        }

        public static string GetNoReconnectOptionMessage()
        {
            return ConfigResources.NoReconnectOption;
        }

        public static string GetInvalidReconnectOptionMessage(string str)
        {
            return String.Format(ConfigResources.InvalidReconnectOption, str);
        }

        public static string GetNoLayoutTypeMessage()
        {
            return ConfigResources.NoLayoutType;
        }

        /// <summary>
        /// Like GetInvalidJavaPackageMessage, this returns the entry without a rejected value. The
        /// same holds for GetInvalidLayoutModeMessage below.
        /// </summary>
        public static string GetInvalidLayoutTypeMessage()
        {
            return ConfigResources.InvalidLayoutType;
        }

        public static string GetNoLayoutModeMessage()
        {
            return ConfigResources.NoLayoutMode;
        }

        public static string GetInvalidLayoutModeMessage()
        {
            return ConfigResources.InvalidLayoutMode;
        }

        public static string GetNoClientTypeMessage()
        {
            return ConfigResources.NoClientType;
        }

        public static string GetInvalidClientTypeMessage(string str)
        {
            // str fills {0} of InvalidClientType.
            return String.Format(ConfigResources.InvalidClientType, str);
        }

        public static string GetNoHighColorIconSizeMessage()
        {
            return ConfigResources.NoHighColorIconSize;
        }

        public static string GetInvalidHighColorIconSizeMessage(string str)
        {
            return String.Format(ConfigResources.InvalidHighColorIconSize, str);
        }

        public static string GetNoACPMessage()
        {
            return ConfigResources.NoACP;
        }

        public static string GetInvalidACPMessage(string str)
        {
            return String.Format(ConfigResources.InvalidACP, str);
        }

        public static string GetNoPnacpMethodMessage()
        {
            return ConfigResources.NoPNACPMethod;
        }

        public static string GetInvalidPnacpMethodMessage(string str)
        {
            return String.Format(ConfigResources.InvalidPNACPMethod, str);
        }

        public static string GetMissingServiceAddressMessage()
        {
            return ConfigResources.MissingServiceAddress;
        }

        public static string GetInvalidServicePortMessage(string port)
        {
            // port arrives as a string and is inserted unchanged. No numeric parsing or range
            // check happens here, so "0", "99999" or "abc" all appear in the text exactly as
            // given.
            return String.Format(ConfigResources.InvalidServicePort, port);
        }

        public static string GetNoTriStateMessage()
        {
            return ConfigResources.NoTriState;
        }

        public static string GetInvalidTriStateMessage(string str)
        {
            return String.Format(ConfigResources.InvalidTriState, str);
        }

        public static string GetInvalidInstallCaptionStateMessage(string str)
        {
            // Reads the InvalidInstallCaption entry and puts str at {0}.
            return String.Format(ConfigResources.InvalidInstallCaption, str);
        }

        public static string GetNoOnOffMessage()
        {
            return ConfigResources.NoOnOff;
        }

        public static string GetNoOnOffWithConfigKeyMessage(string configKey)
        {
            // configKey fills {0}, so the message can name which on/off setting is missing.
            // GetNoOnOffMessage above gives the same kind of message without a key.
            return String.Format(ConfigResources.NoOnOffWithConfigKey, configKey);
        }

        public static string GetInvalidOnOffWithConfigKeyMessage(string str, string configKey)
        {
            // Two arguments: str goes to {0} and configKey to {1}. Given ("maybe", "SomeKey"), {0}
            // becomes "maybe" and {1} becomes "SomeKey". Swapping the arguments swaps them in the
            // text.
            return String.Format(ConfigResources.InvalidOnOffWithConfigKey, str, configKey);
        }

        public static string GetInvalidOnOffMessage(string str)
        {
            return String.Format(ConfigResources.InvalidOnOff, str);
        }

        public static string GetInvalidNdsServerNameMessage(string server)
        {
            return String.Format(ConfigResources.InvalidNDSServerName, server);
        }

        public static string GetInvalidAppAccessMethodMessage(string str, string configKey)
        {
            // Same two-argument order as the on/off variant: the rejected value str at {0},
            // configKey at {1}.
            return String.Format(ConfigResources.InvalidAppAccessMethod, str,configKey);
        }

        public static string GetInvalidCredentialFormatMessage(string unknown)
        {
            // The parameter is named unknown and fills {0} of InvalidCredentialFormat.
            return String.Format(ConfigResources.InvalidCredentialFormat, unknown);
        }

        public static string GetNoSelfServiceUrlMessage()
        {
            return ConfigResources.NoSelfServiceURL;
        }

        public static string GetInvalidSelfServiceUrlMessage(string serviceBaseUrl)
        {
            return String.Format(ConfigResources.InvalidSelfServiceURL, serviceBaseUrl);
        }

        public static string GetInvalidMultiFarmAuthenticationMessage(string str)
        {
            return String.Format(ConfigResources.InvalidMultiFarmAuthentication, str);
        }

        public static string GetInvalidErrorCallbackUrlMessage()
        {
            return ConfigResources.InvalidErrorCallbackURL;
        }

        public static string GetInvalidHeadingImageUrlMessage()
        {
            return ConfigResources.InvalidHeadingImageURL;
        }

        public static string GetInvalidRadeSessionUrlMessage()
        {
            return ConfigResources.InvalidRadeSessionURL;
        }

        public static string GetInvalidMultiLaunchTimeoutMessage(string multiLaunchTimeout)
        {
            // The timeout arrives as text and is inserted without conversion, so the message shows
            // exactly what was configured.
            return String.Format(ConfigResources.InvalidMultiLaunchTimeout, multiLaunchTimeout);
        }

        public static string GetInvalidWebSessionTimeoutMessage(string webSessionTimeout)
        {
            return String.Format(ConfigResources.InvalidWebSessionTimeout, webSessionTimeout);
        }

        public static string GetInvalidViewStyleMessage()
        {
            return ConfigResources.InvalidViewStyle;
        }

        public static string GetInvalidDefaultViewStyleMessage()
        {
            return ConfigResources.InvalidDefaultViewStyle;
        }

        public static string GetInvalidHeadingHomePageUrlMessage()
        {
            return ConfigResources.InvalidHeadingHomePageURL;
        }

        public static string GetInvalidBrandingImageUrlMessage()
        {
            return ConfigResources.InvalidBrandingImageURL;
        }

        public static string GetInvalidNavLinkBackgroundImageUrlMessage()
        {
            return ConfigResources.InvalidNavLinkBackgroundImageURL;
        }

        public static string GetInvalidNavCurrentLinkBackgroundImageUrlMessage()
        {
            return ConfigResources.InvalidNavCurrentLinkBackgroundImageURL;
        }

        public static string GetInvalidContentBgImageUrlMessage()
        {
            return ConfigResources.InvalidContentBgImageURL;
        }

        public static string GetInvalidAppTabIdentifierMessage()
        {
            return ConfigResources.InvalidAppTabIdentifier;
        }

        public static string GetInvalidAppTabCombinationMessage()
        {
            return ConfigResources.InvalidAppTabCombination;
        }

        public static string GetNoUIBrandingMessage()
        {
            return ConfigResources.NoUIBranding;
        }

        public static string GetInvalidUIBrandingMessage()
        {
            return ConfigResources.InvalidUIBranding;
        }

        public static string GetInvalidJavaFallbackMessage()
        {
            return ConfigResources.InvalidJavaFallback;
        }

        public static string GetTwoTicketsMisconfiguredMessage(string key1, string key2)
        {
            // key1 fills {0} and key2 fills {1}. Reversing the arguments reverses the order in
            // which the two keys are named.
            return String.Format(ConfigResources.TwoTicketsMisconfigured, key1,key2);
        }

        public static string GetInvalidAGEWebServiceUrlMessage(string webServiceUrl)
        {
            return String.Format(ConfigResources.InvalidAGEWebServiceURL, webServiceUrl);
        }

        public static string GetInvalidAGAuthMethodMessage(string configuredAgAuthMethod)
        {
            // configuredAgAuthMethod fills {0} of InvalidAGAuthMethod.
            return String.Format(ConfigResources.InvalidAGAuthMethod, configuredAgAuthMethod);
        }

        public static string GetNoAgeWebServiceUrlMessage()
        {
            return ConfigResources.NoAGEWebServiceURL;
        }

        public static string GetUnrecognizedAdditionalExplicitAuthMethodMessage()
        {
            return ConfigResources.UnrecognizedAdditionalExplicitAuthMethod;
        }

        public static string GetUnknownAuthPointMessage(string point)
        {
            return String.Format(ConfigResources.UnknownAuthPoint, point);
        }

        public static string GetInvalidEmbeddedSmartCardSSOPinTimeoutMessage()
        {
            return ConfigResources.InvalidEmbeddedSmartCardSSOPinTimeout;
        }

        public static string GetInvalidBandwidthConfigurationMessage(string confKeyDefaultAudioQuality)
        {
            // The argument's name refers to an audio quality key, but it simply fills {0} of the
            // InvalidBandwidthConfiguration entry, whatever text the caller passes.
            return String.Format(ConfigResources.InvalidBandwidthConfiguration, confKeyDefaultAudioQuality);
        }

        public static string GetUnknownWindowSizeMessage(string defaultWindowSize)
        {
            return String.Format(ConfigResources.UnknownWindowSize, defaultWindowSize);
        }

        public static string GetUnknownAudioQualitySettingMessage(string defaultAudioQuality)
        {
            // defaultAudioQuality fills {0}, showing the rejected audio quality setting.
            return String.Format(ConfigResources.UnknownAudioQualitySetting, defaultAudioQuality);
        }

        public static string GetUnknownColorDepthSettingMessage(string defaultColorDepth)
        {
            return String.Format(ConfigResources.UnknownColorDepthSetting, defaultColorDepth);
        }

        public static string GetNoIcaFileSigningCertificateThumbprintMessage()
        {
            return ConfigResources.NoIcaFileSigningCertificateThumbprint;
        }

        public static string GetInvalidIcaFileSigningHashAlgorithmMessage(string ifsHashAlgorithm)
        {
            // ifsHashAlgorithm fills {0}. The name is shown as given, with no check against any
            // list of algorithms here.
            return String.Format(ConfigResources.InvalidIcaFileSigningHashAlgorithm, ifsHashAlgorithm);
        }

        public static string GetUnknownBandwidthProfileMessage()
        {
            // This overload takes no argument and returns the UnknownBandwidthProfile entry
            // unformatted, the same entry the overload at the top fills with a profile name. Any
            // placeholder in it stays in the returned text as literal characters.
            return ConfigResources.UnknownBandwidthProfile;
        }

        public static string GetInvalidGroupNameMessage(string farmName)
        {
            // The parameter is named farmName but fills {0} of the InvalidGroupName entry.
            return String.Format(ConfigResources.InvalidGroupName, farmName);
        }

        public static string GetNoXmlServiceMessage()
        {
            return ConfigResources.NoXmlService;
        }

        public static string GetInvalidFarmNumberMessage()
        {
            return ConfigResources.InvalidFarmNumber;
        }

        public static string GetNoValuesMessage(String key)
        {
            // String and string are the same type in C#, so this method is called like the others.
            return String.Format(ConfigResources.NoValues, key);
        }

        public static string GetNoFarmsConfiguredMessage()
        {
            return ConfigResources.NoFarmsConfigured;
        }

        public static string GetNoFarmNameMessage()
        {
            return ConfigResources.NoFarmName;
        }

        public static string GetDuplicateFarmGroupNameMessage(string farmName, string groupName)
        {
            // farmName goes to {0} and groupName to {1}. For example, ("A", "G") makes {0} read
            // "A" and {1} read "G".
            return String.Format(ConfigResources.DuplicateFarmGroupName, farmName, groupName);
        }

        public static string GetDuplicateFarmNameMessage()
        {
            return ConfigResources.DuplicateFarmName;
        }

        public static string GetNoTransportMessage()
        {
            return ConfigResources.NoTransport;
        }

        public static string GetInvalidTransportMessage(string transportType)
        {
            return String.Format(ConfigResources.InvalidTransport, transportType);
        }

        public static string GetGroupsNotAssignedToFarmMessage(string key)
        {
            // The singular form takes a key and puts it at {0}. The plural form below takes no
            // argument.
            return String.Format(ConfigResources.GroupsNotAssignedToFarm, key);
        }

        public static string GetGroupsNotAssignedToFarmsMessage()
        {
            return ConfigResources.GroupsNotAssignedToFarms;
        }

        public static string GetTooManyFarmGroupsMessage(string key)
        {
            // key fills {0} of TooManyFarmGroups.
            return String.Format(ConfigResources.TooManyFarmGroups, key);
        }

        public static string GetInvalidShowPasswordExpiryWarningMessage(string setting)
        {
            // setting is the rejected text, inserted unchanged at {0}.
            return String.Format(ConfigResources.InvalidShowPasswordExpiryWarning, setting);
        }

        public static string GetInvalidPasswordExpiryWarningPeriodMessage(string periodValue)
        {
            // periodValue is shown as configured. Nothing here parses it or checks its range.
            return String.Format(ConfigResources.InvalidPasswordExpiryWarningPeriod, periodValue);
        }
    }
}
