/*
 * Builds localized log and error message text for the MPS source by formatting resource strings
 * from MPSSourceImplResources with the caller's values. Each method is a stateless static call: it
 * inserts its arguments into one resource template and returns the result. Most methods that take
 * a farm name, server address or app id replace null with "?", so the message still formats and
 * shows where a value was missing.
 */
using System;
using Private.Properties;

namespace com.obrotro.wing.core.mpssourceimpl
{
    public static class MPSSourceLocaliser
    {
        /// <summary>
        /// A null farm name appears as "?" in the formatted message rather than as an empty
        /// placeholder.
        /// </summary>
        public static string GetInvalidFarmConfigMessage(string farmName)
        {
            return String.Format(MPSSourceImplResources.MPSFarmFacade_Config_Log_InvalidFarmConfig,
                    (farmName ?? "?"));
        }
		
        public static string GetAllXmlServicesFailedMessage(string farmName)
        {
            return String.Format(MPSSourceImplResources.MPSFarmFacade_XMLService_Log_AllXMLServicesFailed,
                    (farmName ?? "?"));
        }

        /// <summary>
        /// Unlike the farm-name helpers, there is no "?" fallback here, so a null userName formats
        /// as an empty placeholder.
        /// </summary>
        public static string GetLoginLicenseFailed(string userName)
        {
            return String.Format(MPSSourceImplResources.MPSFarmFacade_XMLService_Log_LogInLicenseError, userName);
        }

        public static string GetPartialEnumerationMessage(int badApps, int totalApps)
        {
            return String.Format(MPSSourceImplResources.MPSFarmFacade_XMLService_Log_PartialEnumeration,
                badApps, totalApps);
        }

        /// <summary>
        /// The request is shown as the URL followed by the class in brackets; for example, URL "U"
        /// and class "C" give "U [C]".
        /// </summary>
        public static string GetWorkspaceControlNotLicensedMessage(string requestUrl, string requestClass)
        {
            var requestName = requestUrl + " [" + requestClass + "]";
            return String.Format(MPSSourceImplResources.MPSFarmFacade_XMLService_Log_WorkspaceControlNotLicensed,
                    requestName);
        }

        /// <summary>
        /// The friendly name fills the first placeholder and the combined "URL [class]" text fills
        /// the second.
        /// </summary>
        public static string GetLaunchNotLicensed(string friendlyName, string requestUrl, string requestClass)
        {
            var requestName = requestUrl + " [" + requestClass + "]";
            return String.Format(MPSSourceImplResources.MPSFarmFacade_XMLService_Log_LaunchNotLicensed,
                    friendlyName, requestName);
        }

        /// <summary>
        /// Only the exception's Message goes into the text, so exception must not be null.
        /// </summary>
        public static string GetConversionFailedMessage(Exception exception)
        {
            return String.Format(MPSSourceImplResources.MPSFarmFacade_XMLService_Log_AccessStatusCodeConversionFailed,
                exception.Message);
        }
    
        public static string GetTicketingNotSupportedMessage(string farmName)
        {
            return String.Format(MPSSourceImplResources.MPSLaunch_Launch_TicketingNotSupported,
                (farmName ?? "?"));
        }

        public static string GetLaunchReferencesNotSupportedMessage(string farmName)
        {
            return String.Format(MPSSourceImplResources.MPSLaunch_Launch_LaunchReferencesNotSupported,
                (farmName ?? "?"));
        }

        /// <summary>
        /// Takes an Object so that any kind of app id can be formatted; a null id appears as "?".
        /// </summary>
        public static String GetDisabledAppMessage(Object appId)
        {
            return String.Format(MPSSourceImplResources.MPSLaunch_Launch_LaunchedDisabledApp,
                (appId ?? "?"));
        }

        /// <summary>
        /// The arguments are passed as userName, sessionDescription, appName, so the template's
        /// placeholders follow that order, not the order of the parameters.
        /// </summary>
        public static String GetSessionWithNoAppMessage(string userName, string appName, string sessionDescription)
        {
            return String.Format(MPSSourceImplResources.MPSSource_AppData_SessionWithNoApp,
                userName, sessionDescription, appName);
        }

        public static String GetFailedRetrievingAccountInfoMessage(string serviceAccount, string accounts)
        {
            return String.Format(MPSSourceImplResources.MPSFarmFacade_XMLService_Log_ErrorRetrievingAccountInfo,
                serviceAccount, accounts);
        }

        /// <summary>
        /// Returns the resource string as is, with no formatting arguments.
        /// </summary>
        public static string GetXmlServiceFailed()
        {
            return MPSSourceImplResources.MPSFarmFacade_XMLService_Log_XmlServiceFailed;
        }

        public static string GetXmlServiceTried()
        {
            return MPSSourceImplResources.MPSFarmFacade_XMLService_Log_XmlServiceTried;
        }

        public static string GetMoreThanOneServerAddressReturnedMessage(string serverAddress)
        {
            return String.Format(MPSSourceImplResources.MPSFarmFacade_XMLService_Log_MoreThanOneServerAddressReturned,
                (serverAddress ?? "?"));
        }

        /// <summary>
        /// Either value may be null, and each one that is shows as "?" on its own.
        /// </summary>
        public static string GetUnsupportedAddressesReturnedMessage(string serverAddress, string unsupportedAddressesStr)
        {
            return String.Format(MPSSourceImplResources.MPSFarmFacade_XMLService_Log_UnsupportedAddressReturned,
                (serverAddress ?? "?"), (unsupportedAddressesStr ?? "?"));
        }

        public static string GetNoServerAddressReturnedMessage(string serverAddress)
        {
            return String.Format(MPSSourceImplResources.MPSFarmFacade_XMLService_Log_NoServerAddressReturned,
                (serverAddress ?? "?"));
        }
    }
}
