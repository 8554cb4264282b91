/*
 * Serves Rade requests that arrive as XML strings by forwarding each one to an MPS service drawn
 * from a per-farm pool, then returning that service's reply as XML. The constructors build one
 * shared IOConfig and a table that maps each configured farm name to a ServicePool.
 * parseRadeRequests unmarshals the request, picks the matching empty response type, and checks the
 * required fields and the extra validator. It then reads the farm from the Routing field and runs
 * the transaction, failing over across that farm's services. A failed check or a RadeException
 * comes back as the typed response with ErrorId set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using com.obrotro.wing.core.xmlclient.util;
using com.obrotro.wing.core.xmlclient.types;
using com.obrotro.wing.core.xmlclient;
using com.obrotro.wing.core.xmlclient.transactions.rade;
using com.obrotro.wing.config;
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.core.mpssourceimpl;
using com.obrotro.wing.util.serviceselector;
using com.obrotro.wing.rade;
using com.obrotro.xml.rt;
using Obrotro.DeliveryServices.CoreUtilities;
using Private.Logging;
using Obrotro.DeliveryServices.WingImpl.Adaptors;

namespace com.obrotro.wing.radeimpl
{
    /// <summary>The Rade service implementation.</summary>
    public class RadeServiceImpl : RadeService, IDisposable
    {
        #region static data

        // Encoding to translate strings into byte arrays,
        // preferably without emitting a Byte-Order-Mark preamble
        private static readonly Encoding utf8Encoding = new UTF8Encoding(false);

        /// <summary>
        /// These error ids are written into a response's ErrorId field. SERVICE_UNAVAILABLE_ERROR
        /// is also the id that, when a remote service returns it, moves the request on to the next
        /// service.
        /// </summary>
        private const string NO_ROUTE_ERROR = "no-route";
        private const string PARSE_ERROR = "parse-error";
        private const string SERVICE_UNAVAILABLE_ERROR = "service-unavailable";
        /// <summary>
        /// This key is looked up in the comma-separated Routing field to choose which farm's pool
        /// handles the request.
        /// </summary>
        private const string WI_FARM_NAME = "WIFarm";

        private const string ELEMENT_ROUTING = "Routing";
        private const string ELEMENT_TICKET = "Ticket";
        private const string ELEMENT_SESSIONID = "SessionId";
        private const string ELEMENT_CLIENTID = "ClientId";
        private const string ELEMENT_CLIENTNAME = "ClientName";
        private const string ELEMENT_APPINFO = "AppInfo";
        private const string ELEMENT_USERID = "UserId";
        private const string ELEMENT_REASON = "Reason";
        private const string ELEMENT_INNAME = "InName";
        private const string ELEMENT_FNAME = "FName";
        private const string ELEMENT_SERVERADDRESS = "ServerAddress";
        private const string ELEMENT_USERNAME = "UserName";
        private const string ELEMENT_LICENSETYPE = "LicenseType";

        private const string ELEMENT_ERRORID = "ErrorId";

        /// <summary>
        /// These arrays limit field checking for the request types they belong to, while other
        /// request types must have all their fields present. For AppStartFailed and PreLaunchError
        /// the nested AppInfo is checked separately against MANDATORY_APPINFO_ELEMENTS, and for
        /// ResetSession the nested UserId against MANDATORY_USERID_ELEMENTS.
        /// </summary>
        private static readonly string[] MANDATORY_REQUESTAPPSTARTFAILED_ELEMENTS = new string[] {
            ELEMENT_ROUTING,
            ELEMENT_SESSIONID,
            ELEMENT_CLIENTID,
            ELEMENT_CLIENTNAME,
            ELEMENT_REASON
        };
        private static readonly string[] MANDATORY_REQUESTPRELAUNCHERROR_ELEMENTS = new string[] {
            ELEMENT_ROUTING, 
            ELEMENT_CLIENTNAME, 
            ELEMENT_REASON
        };
        private static readonly string[] MANDATORY_REQUESTRESETSESSION_ELEMENTS = new string[] {
            ELEMENT_ROUTING,
            ELEMENT_SESSIONID,
            ELEMENT_CLIENTID,
            ELEMENT_CLIENTNAME,
            ELEMENT_APPINFO,
            ELEMENT_LICENSETYPE
        };
        private static readonly string[] MANDATORY_APPINFO_ELEMENTS = new string[] {
            ELEMENT_INNAME,
            ELEMENT_FNAME,
            ELEMENT_SERVERADDRESS
        };
        private static readonly string[] MANDATORY_USERID_ELEMENTS = new string[] {
            ELEMENT_USERNAME
        };

        #endregion

        #region private fields used by runtime code

        /// <summary>
        /// These network settings are passed to every GenericRadeTransaction whichever farm it
        /// targets, and Dispose sets the field to null.
        /// </summary>
        private IOConfig ioConfig;

        // used by parseRadeRequests() to conduct extra messages checking
        private readonly XmlMessageValidator extraValidator;
        #endregion

        #region Constructors

        /// <summary>Create the Rade service implementation.</summary>
        /// <param name="config">Configuration</param>
        /// <param name="messageValidator">Rade message checking</param>
        public RadeServiceImpl(StaticEnvironmentAdaptor env, Configuration config, XmlMessageValidator messageValidator)
            : this(env, (config != null) ? config.GlobalConfig : null,
                    (config != null) ? config.MPSFarmConfigs : null,
                    messageValidator)
        {            
        }

        /// <summary>Create the Rade service implementation.</summary>
        /// <param name="globalConfig">Rade configuration</param>
        /// <param name="farmConfigs">Rade MPS Farm configuration</param>
        /// <param name="messageValidator">Rade message checking</param>
        public RadeServiceImpl(StaticEnvironmentAdaptor env, GlobalConfiguration globalConfig,
                    List<MPSFarmConfig> farmConfigs,
                    XmlMessageValidator messageValidator)
        {
            // A null Configuration reaches here through the other constructor as a null
            // globalConfig and farmConfigs, so it fails with ArgumentNullException naming
            // "globalConfig".
            if (null == env)
                throw new ArgumentNullException("env");

            if (null == globalConfig)
            {
                throw new ArgumentNullException("globalConfig");
            } 

            if (null == farmConfigs)
            {
                throw new ArgumentNullException("farmConfigs");
            }

            if (null == messageValidator)
                throw new ArgumentNullException("messageValidator");


            // At least one farm must be configured, and an empty list is reported as a
            // configuration error.
            if (farmConfigs.Count == 0)
            {
                throw new ConfigurationException(RadeLocaliser.GetNoFarmsConfiguredMessage());
            }

            ioConfig = new IOConfig(globalConfig.NetworkTimeoutMillis,
                                    globalConfig.NetworkConnectTimeoutMillis,
                                    globalConfig.RequestLimitCount,
                                    globalConfig.SocketPooling,
                                    globalConfig.NumberOfPooledSockets,
                                    env);

            // servicePoolTable is filled by its field initializer before this constructor body
            // runs, so it is ready here even though it is declared further down.
            foreach (MPSFarmConfig mpsFarmConfig in farmConfigs)
            {
                generateServicePoolTable(mpsFarmConfig);
            }

            this.extraValidator = messageValidator; // checked for null at start of constructor
        }

        // The Dictionary is the keyword look-up table containing the ServicePool for
        // each specified farm name, the parsed values (routing strings) are parsed as
        // the key to left the ServicePool for MPSService lookup.
        private readonly Dictionary<string, ServicePool<MPSService>> servicePoolTable = new Dictionary<string, ServicePool<MPSService>>();

        private void generateServicePoolTable(MPSFarmConfig mpsFarmConfig)
        {
            try
            {
                // A farm with null Connections gets no pool, so requests routed to it later fail
                // with no-route. If a farm name appears twice, the later farm's pool replaces the
                // earlier one, because the indexer overwrites.
                if (mpsFarmConfig.Connections != null)
                {
                    // Select is deferred, so the MPSServiceImpl objects are created when the
                    // sequence is enumerated, not at this line.
                    IEnumerable<MPSService> mpsServices = mpsFarmConfig.Connections.Select(
                        delegate(MPSConnectionConfig c) { return new MPSServiceImpl(c); }).Cast<MPSService>();

                    // UseLoadBalancing chooses round-robin rotation across the farm's services;
                    // otherwise NEXT_LOCATION is used.
                    ServiceSelectorType serviceSelectorType = mpsFarmConfig.UseLoadBalancing ?
                                                              ServiceSelectorType.ROUND_ROBIN :
                                                              ServiceSelectorType.NEXT_LOCATION;

                    ServicePool<MPSService> pool = new ServicePool<MPSService>(serviceSelectorType, mpsServices,
                        mpsFarmConfig.FailedServerBypassDuration, mpsFarmConfig.AllFailedBypassDuration);

                    servicePoolTable[mpsFarmConfig.Name] = pool;
                }
            }
            catch (ArgumentException)
            {
                // An ArgumentException raised while building the pool is reported as a
                // configuration error that names the farm.
                throw new ConfigurationException(RadeLocaliser.GetInvalidFarmConfigMessage(mpsFarmConfig.Name));
            }
        }

        #endregion

        #region protocol parsing

        /// <summary>
        /// Parses a Rade request - the service end of a Launch or Relaunch transaction -
        /// and returns the response.
        /// Used when made available as a stateless restful service.
        /// </summary>
        /// <param name="xml">The XML request</param>
        /// <returns>The XML response</returns>
        public string parseRadeRequests(string xml)
        {
            // parse the incoming Rade request message
            XmlMessage radeRequest = unmarshallRadeProtocol(xml);

            // generate empty response based on incoming request
            XmlMessage radeResponse = null;
            // This holds the path of the first missing field, or null when every required field is
            // present; only whether it is null decides the outcome.
            string validationResult = null;

            // Each branch pairs a request type with an empty response of the matching type. That
            // response later carries an ErrorId, or it is replaced by the service's reply.
            if (radeRequest is RadeProtocol.TRequestAppClosed)
            {
                radeResponse = new RadeProtocol.TResponseAppClosed();
                validationResult = validateFieldsAvailable(radeRequest);
            }
            else if (radeRequest is RadeProtocol.TRequestAppStarted)
            {
                radeResponse = new RadeProtocol.TResponseAppStarted();

                validationResult = validateFieldsAvailable(radeRequest);
            }
            else if (radeRequest is RadeProtocol.TRequestAppStartFailed)
            {
                radeResponse = new RadeProtocol.TResponseAppStartFailed();
                // Because of the ??, the nested AppInfo check runs only when the listed top-level
                // fields are all present.
                validationResult = validateFieldsAvailable(radeRequest, MANDATORY_REQUESTAPPSTARTFAILED_ELEMENTS) ??
                                   partValidateAppId(radeRequest);
            }
            else if (radeRequest is RadeProtocol.TRequestPreLaunchError)
            {
                radeResponse = new RadeProtocol.TResponsePreLaunchError();
                validationResult = validateFieldsAvailable(radeRequest, MANDATORY_REQUESTPRELAUNCHERROR_ELEMENTS) ??
                                   partValidateAppId(radeRequest);
            }
            else if (radeRequest is RadeProtocol.TRequestLicense)
            {
                radeResponse = new RadeProtocol.TResponseLicense();
                validationResult = validateFieldsAvailable(radeRequest);
            }
            else if (radeRequest is RadeProtocol.TRequestNewHost)
            {
                radeResponse = new RadeProtocol.TResponseNewHost();
                validationResult = validateFieldsAvailable(radeRequest);
            }
            else if (radeRequest is RadeProtocol.TRequestKeepAlive)
            {
                radeResponse = new RadeProtocol.TResponseKeepAlive();
                validationResult = validateFieldsAvailable(radeRequest);
            }
            else if (radeRequest is RadeProtocol.TRequestRenewLicense)
            {
                radeResponse = new RadeProtocol.TResponseRenewLicense();
                validationResult = validateFieldsAvailable(radeRequest);
            }
            else if (radeRequest is RadeProtocol.TRequestResetSession)
            {
                radeResponse = new RadeProtocol.TResponseResetSession();
                validationResult = validateFieldsAvailable(radeRequest, MANDATORY_REQUESTRESETSESSION_ELEMENTS) ??
                                   partValidateUserId(radeRequest);
            }
            else
            {
                // An unrecognised request type is answered with a generic TResponseError carrying
                // parse-error, before any validation or routing.
                radeResponse = new RadeProtocol.TResponseError();
                return generateSpecificResponseError(radeResponse, PARSE_ERROR);
            }

            // Every validation failure, including one from the extra validator below, is reported
            // as parse-error without contacting any service.
            if (validationResult != null)
            {
                return generateSpecificResponseError(radeResponse, PARSE_ERROR);
            }

            bool validBasedOnExtraChecking = extraValidator.isValid(radeRequest);
            if (!validBasedOnExtraChecking)
            {
                return generateSpecificResponseError(radeResponse, PARSE_ERROR);
            }

            try
            {
                // Building the context reads the Routing field and can itself throw a parse-error
                // RadeException, which the catch below turns into an error response.
                ServiceContext context = new ServiceContext(radeRequest);

                // perform a Rade transaction against one of the farm's XML services
                radeResponse = doGenericRadeTransaction(radeRequest, context);
            }
            catch (RadeException re)
            {
                // The assignment above never completed, so radeResponse is still the empty typed
                // response and receives the exception's error id. Exceptions other than
                // RadeException propagate to the caller.
                return generateSpecificResponseError(radeResponse, re.getErrorId());
            }

            // On success this marshals the service's reply, not the empty response built earlier.
            return generateResponseContent(radeResponse);
        }

        private string partValidateAppId(XmlMessage message)
        {
            // Returns "AppInfo" when the nested message is absent, otherwise the first missing
            // name among InName, FName and ServerAddress, or null when all are present.
            XmlMessage nestedMessage = (XmlMessage) (message.getObjectField(ELEMENT_APPINFO));
            return (nestedMessage == null) ? (ELEMENT_APPINFO) : (validateFieldsAvailable(nestedMessage, MANDATORY_APPINFO_ELEMENTS));
        }

        private string partValidateUserId(XmlMessage message)
        {
            XmlMessage nestedMessage = (XmlMessage)(message.getObjectField(ELEMENT_USERID));
            return (nestedMessage == null) ? (ELEMENT_USERID) : (validateFieldsAvailable(nestedMessage, MANDATORY_USERID_ELEMENTS));
        }

        private XmlMessage doGenericRadeTransaction(XmlMessage radeRequest, ServiceContext serviceContext)
        {
            GenericRadeTransaction transaction = null;
            XmlMessage clientResponseMessage = null;

            ServiceSelector<MPSService> mpsServiceSelector = getServiceSelector(serviceContext);
            bool success = false;
            MPSService mpsService = null;
            // Loops until one service answers without a service-level failure. Each WireException
            // marks the current service failed and asks the selector again. Once getService
            // returns null, the request fails with service-unavailable. A
            // TransactionStatusException ends the loop at once.
            do
            {
                try
                {
                    mpsService = mpsServiceSelector.getService();
                    if (mpsService != null)
                    {
                        transaction = new GenericRadeTransaction(ioConfig, mpsService, radeRequest);
                        transaction.Transact();
                        clientResponseMessage = transaction.getResponseMessage();
                        // handleError turns a reply whose ErrorId is service-unavailable into a
                        // WireException, so that reply is retried on the next service instead of
                        // being returned. Replies with other error ids go back to the client
                        // unchanged.
                        handleError(clientResponseMessage);
                        success = true;
                    }
                    else
                    {
                        WingPrivateLogger.LogRadeAllXmlServicesFailed(serviceContext.FarmName);

                        throw new RadeException(SERVICE_UNAVAILABLE_ERROR, "No XML services available");
                    }
                }
                // deal with exceptions that suggest the service was in a bad state
                // mark the service as failed and fail over to the next one
                catch (WireException we)
                {
                    we.RequestClass = radeRequest.GetType().ToString();

                    WingTraceHelper.LaunchTracer.WriteError("WireException: {0}", we.Message);

                    // failed service
                    mpsServiceSelector.markFailed(mpsService);

                    we.logException(transaction, RadeLocaliser.GetXmlServiceFailedMessage());
                }
                //stop retries in case of other error 
                catch (TransactionStatusException tse)
                {
                    tse.RequestClass = radeRequest.GetType().ToString();

                    WingTraceHelper.LaunchTracer.WriteError("TransactionStatusException: {0}", tse.Message);

                    throw new RadeException(SERVICE_UNAVAILABLE_ERROR, "Unexpected TransactionStatusException raised");
                }
            } while (!success);

            // if the pooling is configured to try once per cycle, this function resets the exhausted services so
            // that there is at least something to try next time this method is invoked
            mpsServiceSelector.clearTriedServices();

            return clientResponseMessage;
        }

        private static string generateResponseContent(XmlMessage radeResponse)
        {
            // The response is always marshalled with the current Rade major and minor version
            // constants.
            XmlMarshall marshaller =
                new RadeProtocol.RadeProtocolMarshaller(RadeDtd.currentRadeVersionMajor, RadeDtd.currentRadeVersionMinor);
            // need to translate payload into UTF-8 so it can be sent out.
            return marshaller.MarshallMessageUTF8(radeResponse);
        }

        private static void handleError(XmlMessage responseMessage)
        {
            // errorId stays null when reading ErrorId throws one of the caught exceptions, and
            // handleError then returns normally.
            string errorId = null;
            try
            {
                errorId = (string)responseMessage.getObjectField(ELEMENT_ERRORID);
            }
            //if the remote server is defined as Error Response message, these 2 Exceptions will be catched
            //by getObjectField. So we need the below special logic to check if remote server returns Service
            //Unavailable Error
            catch (System.InvalidCastException)
            {
            }
            catch (System.ArgumentException)
            {
            }

            // String == compares contents, so only an ErrorId exactly equal to
            // SERVICE_UNAVAILABLE_ERROR is treated as a failed service.
            if (errorId == SERVICE_UNAVAILABLE_ERROR)
            {
                //simulate the retry operation in case of Wire Exception
                throw new WireException(WireException.ErrorId_CharlotteErrorServiceUnavailable)
                                {XmlErrorId = errorId};
            }
        }
 
        private static XmlMessage unmarshallRadeProtocol(string xml)
        {
            WingTraceHelper.LaunchTracer.WriteInformation("unmarshallRadeProtocol: xml length=" + ((xml == null) ? 0 : xml.Length));

            // A null xml makes utf8Encoding.GetBytes throw ArgumentNullException below, so a null
            // request never reaches the parser.
            RadeProtocol.RadeProtocolMarshaller marshaller = new RadeProtocol.RadeProtocolMarshaller();

            // need to translate to UTF-8 as since it was passed in as a string,
            // potentially some parts may be converted into UTF-16
            byte[] radeMessage = utf8Encoding.GetBytes(xml);
            XmlMessage radeRequest = marshaller.ParseXmlBytes(radeMessage);
            return radeRequest;
        }

        private ServiceSelector<MPSService> getServiceSelector(ServiceContext context)
        {
            // A request whose Routing has no WIFarm entry arrives with a null FarmName. Like a
            // farm that has no pool, it is answered with no-route.
            if (context == null || context.FarmName == null)
            {
                throw new RadeException(NO_ROUTE_ERROR, "Invalid farm name");
            }

            ServicePool<MPSService> servicePool = servicePoolTable.GetOrDefault(context.FarmName);
            if (servicePool == null)
            {
                throw new RadeException(NO_ROUTE_ERROR, "Invalid farm name");
            }

            // doGenericRadeTransaction obtains one selector per request and uses it for all of
            // that request's retries.
            return servicePool.getServiceSelector();
        }

        private static string generateSpecificResponseError(XmlMessage responseMessage, string errorId)
        {
            try
            {
                // An ArgumentException from setField is rethrown with a generic message and
                // escapes parseRadeRequests uncaught.
                responseMessage.setField(ELEMENT_ERRORID, errorId);
            }
            catch (ArgumentException)
            {
                throw new ArgumentException("Unexpected response type");
            }
            return generateResponseContent(responseMessage);
        }

        /// <summary>
        /// Checks every field the message declares, so each one must be non-null, including nested
        /// messages and array elements.
        /// </summary>
        private string validateFieldsAvailable(XmlMessage message)
        {
            return validateFieldsAvailable(message, from field in message.Fields
                                                              select field.XmlTag);
        }

        /// <summary>
        /// Builds the path of the first failing field by putting the field name before
        /// validateObject's suffix. A missing field gives just its name, and a null element at
        /// index 2 of an array field adds "[2]". A missing InName inside a nested AppInfo message
        /// gives "AppInfo.InName".
        /// </summary>
        private string validateFieldsAvailable(XmlMessage message, IEnumerable<string> fieldNames)
        {
            foreach (string fieldName in fieldNames)
            {
                object obj = message.getObjectField(fieldName);

                string error = validateObject(obj);
                if (error != null)
                {
                    return fieldName + error;
                }
            }

            return null;
        }

        private string validateObject(object obj)
        {
            // An empty string, not null, signals failure here, and the caller appends it to the
            // field name.
            if (obj == null)
            {
                return "";
            }

            // Arrays are walked element by element and nested XmlMessages are checked against all
            // their own fields, so validation recurses to any depth.
            if (obj.GetType().IsArray)
            {
                object[] nestedObjs = (object[])obj;
                for (int i = 0; i < nestedObjs.Length; i++)
                {
                    string error = validateObject(nestedObjs[i]);
                    if (error != null)
                    {
                        return "[" + i + "]" + error; 
                    }
                }
            }

            if (obj is XmlMessage)
            {
                string error = validateFieldsAvailable((XmlMessage)obj);
                if (error != null)
                {
                    return "." + error;
                }
            }

            return null;
        }

        #endregion

        public void Dispose()
        {
            // Setting the field to null makes a second Dispose do nothing.
            if (ioConfig != null)
            {
                ioConfig.dispose();
                ioConfig = null;
            }
        }
        
        private class ServiceContext
        {
            public string FarmName { get; private set; }

            public ServiceContext(XmlMessage request)
            {
                // Any exception while reading Routing, including an InvalidCastException for a
                // non-string value, becomes a RadeException with parse-error. A null Routing is
                // treated as "" and yields a null farm name instead.
                try
                {
                    string routing = (string) request.getObjectField(ELEMENT_ROUTING);
                    FarmName = getFarmNameToConnect(routing ?? "");
                }
                catch (Exception)
                {
                    throw new RadeException(PARSE_ERROR, "Routing field not found in request");
                }
            }

            /// <summary>
            /// Returns the value of the first comma-separated entry whose trimmed key is exactly
            /// "WIFarm", compared case-sensitively, or null if none matches. For "Site:A,
            /// WIFarm:Farm1" the second key trims to "WIFarm" and "Farm1" is returned. The value is
            /// not trimmed and stops at the next colon, so "WIFarm: Farm1" gives " Farm1" and
            /// "WIFarm:a:b" gives "a".
            /// </summary>
            private static string getFarmNameToConnect(string routing)
            {
                String[] routingEntries = routing.Split(',');
                foreach (String routingEntry in routingEntries)
                {
                    String[] keyValPair = routingEntry.Split(':');
                    String key = keyValPair[0].Trim();
                    if (key.Equals(WI_FARM_NAME) && keyValPair.Length > 1)
                    {
                        return keyValPair[1];
                    }
                }
                return null;
            }

        }
    }
}
