/*
 * Builds log and error messages from the assembly's localised resource strings by substituting
 * request details, such as user names, machine names and marshaller types, into format strings.
 */
namespace Obrotro.DeliveryServices.PnaProtocol.Resources
{
    using System;

    using Obrotro.DeliveryServices.PnaProtocol.Resources.Properties;

    using PNAgentProtocol;

    using MachineControlProtocol;

    using NFuseProtocol;

    /// <summary>
    /// Provides localised messages for the PnaProtocol.Resources assembly.
    /// </summary>
    public static class PnaResourcesLocaliser
    {
        /// <summary>
        /// Maximum length of the xml body to be logged.
        /// </summary>
        public const int XmlBodyLoggingLength = 512; 
        
        /// <summary>
        /// Gets the localised message represented by the invalid section message resource 
        /// key with the incorrect section name substituted.
        /// </summary>
        public static string GetInvalidSectionMessage(string sectionName)
        {
            // A null section name shows as "?" in the message.
            return string.Format(Resources.InvalidSection, sectionName ?? "?");
        }

        public static string GetXmlMarshallingFailureMessage(Type marshallerType, string body)
        {
            // Only the first 512 characters of the body are included: a 2000-character body
            // contributes 512, and a 100-character body contributes all 100. Both arguments must
            // be non-null.
            return string.Format(Resources.XmlMarshallingFailure, marshallerType.FullName, body.Substring(0, Math.Min(body.Length, XmlBodyLoggingLength)));
        }

        public static string GetXmlMarshallingError()
        {
            return Resources.XmlMarshallingError;
        }

        /// <summary>
        /// A non-null username overrides the one in the request's credentials.
        /// </summary>
        public static string GetEnumerateErrorMessage(TRequestAppData reqData, string username = null)
        {
            return string.Format(Resources.EnumerateError, GetUsername(username, reqData.Credentials));
        }

        public static string GetLaunchErrorMessage(TPNAgentResourceRequest reqData)
        {
            // There is no override here: the name always comes from the request credentials.
            return string.Format(Resources.LaunchError, reqData.Resource, reqData.Credentials.UserName);
        }

        public static string GetDesktopControlErrorMessage(TRequestPowerOffMachine reqData, string username = null)
        {
            return string.Format(Resources.DesktopControlError, reqData.MachineName, GetUsername(username, reqData.Credentials));
        }

        public static string GetSessionReconnectErrorMessage(TRequestReconnectSessionData reqData, string username = null)
        {
            return string.Format(Resources.SessionReconnectError, GetUsername(username, reqData.Credentials));
        }

        /// <summary>
        /// Two overloads exist because the credential types come from different protocol
        /// namespaces. Only null falls back to the credentials, so an empty string username still
        /// wins.
        /// </summary>
        private static string GetUsername(string username, NFuseProtocol.TCredentials credentials)
        {
            return username ?? credentials.UserName;
        }

        private static object GetUsername(string username, MachineControlProtocol.TCredentials credentials)
        {
            return username ?? credentials.UserName;
        }

        public static string GetXmlMarshallingTypeErrorMessage(Type expectedType, Type actualType)
        {
            return string.Format(Resources.XmlMarshallingTypeError, expectedType.FullName, actualType.FullName);
        }
    }

}
