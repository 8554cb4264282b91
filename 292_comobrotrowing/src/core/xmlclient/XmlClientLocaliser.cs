using System.Resources;
using com.obrotro.wing.core.xmlclient.transactions;

namespace com.obrotro.wing.core.xmlclient
{
    /// <summary>
    /// <para>
    ///   <see cref="XmlClientLocaliser"/> is a static helper class that provides
    ///   type-safe access to locale-specific resources in the XML client.
    /// </para>
    /// </summary>
    /// <remarks>
    /// <para>
    ///   If accessing string resources, 
    ///   <see cref="XmlClientLocaliser"/> should be consulted first, and if there
    ///   is no suitable string resource method, a call to 
    ///   <see cref="ResourceManager.GetString(string)"/> may be utilized using the
    ///   <see cref="GetString"/> wrapper, which automatically looks up the target
    ///   string in the <see cref="XmlClientLocaliser"/> resource bundle (i.e.,
    ///   <paramref name="name"/> is the resource bundle key).
    /// </para>
    /// </remarks>
    public static class XmlClientLocaliser
    {
        private static readonly ResourceManager resourcesManager;

        /// <summary>
        /// Uses the same base name and assembly as the generated resource class, so GetString finds
        /// the same strings.
        /// </summary>
        static XmlClientLocaliser()
        {
            resourcesManager =
                new ResourceManager(Private.Properties.XmlClientResources.ResourceManager.BaseName,
                    typeof (Private.Properties.XmlClientResources).Assembly);
        }

        /// <summary>
        ///   <para>Returns the localised string for the input string_id key or null if not found.</para>
        /// </summary>
        /// <remarks>
        ///   <para>Use <see cref="resourcesManager.GetString(string)"/> to look up the string.</para>
        /// </remarks>
        /// <param name="name">String key of the string to be looked up.</param>
        /// <returns>The localised string.</returns>
        [System.Obsolete("Use type-safe methods if possible")]
        public static string GetString(string name)
        {
            return resourcesManager.GetString(name);
        }

      
        #region Message Compile Methods
        public static string GetUnexpectedClosedConnectionMessage()
        {
            return Private.Properties.XmlClientResources.CtxTransactionTransport_UnexpectedClosedConnection;
        }

        /// <summary>
        /// The arguments fill the resource format placeholders in this order; a format that uses
        /// more placeholders than are passed throws FormatException.
        /// </summary>
        public static string GetInvalidStaAddressMessage(string staUrl, string staFailMessage)
        {
            return string.Format(Private.Properties.XmlClientResources.STAClientImpl_InvalidSTAAddress, staUrl, staFailMessage);
        }

        public static string GetStaV4TicketsNotSupportedMessage(string staUrl)
        {
            return string.Format(Private.Properties.XmlClientResources.STAClientImpl_V4TicketsNotSupported, staUrl);
        }

        /// <summary>
        /// Uses the same resource and argument order as GetStaClientImplBadTicketMessage.
        /// </summary>
        public static string GetStaBadTicketMessage(string staUrl, string staFailMessage, string ticketType, string transactionTicketType, string authorityType, string transactionAuthorityType)
        {
            return string.Format(Private.Properties.XmlClientResources.STAClientImpl_BadTicket, staUrl, staFailMessage, ticketType, transactionTicketType, authorityType, transactionAuthorityType);
        }

        public static string GetStaFailedMessage()
        {
            return Private.Properties.XmlClientResources.STAClientImpl_STAFailed;
        }

        public static string GetPooledSocketDestroyedMessage()
        {
            return Private.Properties.XmlClientResources.ObrotroHttpStream_PooledSocketDestroyed;
        }

        public static string GetAllStasFailedMessage()
        {
            return Private.Properties.XmlClientResources.STAClientImpl_AllSTAsFailed;
        }

        public static string GetStaClientImplBadTicketMessage(string requestUrl, string failMessage, string ticketType, string transactionTicketType, string authorityType, string transactionAuthorityType)
        {
            return string.Format(Private.Properties.XmlClientResources.STAClientImpl_BadTicket, requestUrl, failMessage, ticketType, transactionTicketType, authorityType, transactionAuthorityType);
        }


#endregion
    }
}
