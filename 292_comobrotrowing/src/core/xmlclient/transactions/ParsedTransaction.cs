/*
 * Base for XML request/response transactions. A derived class implements TransactImpl, which sends
 * messages through sendAndReceiveXmlMessage over a TransactionTransport chosen at construction,
 * and it supplies the marshaller through getProtocolMarshaller. Transact wraps TransactImpl and
 * closes the transport stream on success and on failure. Sends are retried up to the configured
 * request limit on a fixed set of recoverable network and parse errors, and the marshaller, and
 * usually the transport, is rebuilt before each retry. The server name and requesting application
 * live in thread-static fields that each constructor overwrites for its thread.
 */
namespace com.obrotro.wing.core.xmlclient.transactions
{
    using System;
    using com.obrotro.authentication.tokens;
    using com.obrotro.wing.util;
    using com.obrotro.wing.config;
    using com.obrotro.wing.core.xmlclient.types;
    using com.obrotro.wing.core.xmlclient.util;
    using com.obrotro.xml.rt;
    using Obrotro.DeliveryServices.WingImpl.Adaptors;
    using WingPerformanceCounters;

    public abstract class ParsedTransaction
    {
        private const string ERROR_ID = "ErrorId";

        protected IOConfig ioConfig;
        protected XmlMarshall marshaller;
        /// <summary>
        /// Set by sendAndReceiveXmlMessage to the request's type name and used in error info; null
        /// until the first send.
        /// </summary>
        protected string requestClass = null;

        private readonly TransactionTransport trTransport;
        private readonly int requestLimitCount;

        /// <summary>
        /// Thread-static: holds the server of the most recently constructed transaction on this
        /// thread, read by the performance counter.
        /// </summary>
        [ThreadStatic]
        private static string obrotroServer;

        /// <summary>
        /// Thread-static like obrotroServer; set to '?' when no environment adaptor is configured.
        /// </summary>
        [ThreadStatic]
        public static string requestingApplication;

        /// <summary>
        /// Runs the exchange; callers go through Transact so that the stream gets closed.
        /// </summary>
        public abstract void TransactImpl();

        /// <summary>
        /// Called from the constructor and before each retry. Because it runs before derived
        /// constructor bodies, it must not rely on fields they set; returning null raises
        /// InternalException.
        /// </summary>
        protected abstract XmlMarshall getProtocolMarshaller();

        public string RequestUrl
        {
            get { return trTransport.RequestUrl; }
        }

        public static string ObrotroServer
        {
            get { return obrotroServer; }
        }

        public static string RequestingApplication
        {
            get { return requestingApplication; }
        }

        /// <summary>
        /// Chains to the full constructor with no integrated path, bIntegrated false, no SSL server
        /// and port 0.
        /// </summary>
        protected ParsedTransaction(
            IOConfig ioConfig,
            string transport,
            string obrotroServer,
            int obrotroServerTcpPort,
            string servicePath)
            : this(ioConfig, transport, obrotroServer, obrotroServerTcpPort, servicePath, null, false)
        {
        }

        protected ParsedTransaction(
            IOConfig ioConfig,
            string transport,
            string obrotroServer,
            int obrotroServerTcpPort,
            string servicePath,
            string integratedServicePath,
            bool bIntegrated)
            : this(ioConfig, transport, obrotroServer, obrotroServerTcpPort, servicePath, integratedServicePath, bIntegrated, null, 0)
        {
        }

        /// <summary>
        /// Chains to the full constructor with no integrated path and bIntegrated false.
        /// </summary>
        protected ParsedTransaction(
            IOConfig ioConfig,
            string transport,
            string obrotroServer,
            int obrotroServerTcpPort,
            string servicePath,
            string sslServer,
            int sslServerTcpPort)
            : this(ioConfig, transport, obrotroServer, obrotroServerTcpPort, servicePath, null, false, sslServer, sslServerTcpPort)
        {
        }

        /// <summary>
        /// Order matters: the thread-statics and request limit are read first, then the transport
        /// is picked by bIntegrated, then the marshaller is built, and only after that is the
        /// transport initialised with the addresses.
        /// </summary>
        protected ParsedTransaction(IOConfig ioConfig,
                                     string transport,
                                     string obrotroServer,
                                     int obrotroServerTcpPort,
                                     string servicePath,
                                     string integratedServicePath,
                                     bool bIntegrated,
                                     string sslServer,
                                     int sslServerTcpPort)
        {
            this.ioConfig = ioConfig;
            ParsedTransaction.obrotroServer = obrotroServer;
            requestingApplication = (ioConfig != null && ioConfig.StaticEnvironmentAdaptor != null) ? ioConfig.StaticEnvironmentAdaptor.RequestingApplication : "?";
            requestLimitCount = ioConfig.RequestLimitCount;

            trTransport = TransactionTransportSwitch.getTransactionTransport(bIntegrated);

            // create protocol marshallers
            initializeMarshaller();

            trTransport.initialize(ioConfig, transport, obrotroServer, obrotroServerTcpPort, servicePath, integratedServicePath, sslServer, sslServerTcpPort);
        }

        /// <summary>
        /// On success the stream is closed with no argument. A WireException closes it passing
        /// whether the error is recoverable, and any other exception passes false. The caught
        /// exception is rethrown in both cases.
        /// </summary>
        public void Transact()
        {
            try
            {
                TransactImpl();

                trTransport.closeStream();
            }
            catch (WireException e)
            {
                WingTraceHelper.LaunchTracer.WriteError("Transact: exception={0}", e);
                trTransport.closeStream(IsRecoverableNetworkError(e));
                throw;
            }
            catch (Exception)
            {
                trTransport.closeStream(false);
                throw;
            }
        }

        /// <summary>
        /// Tries up to requestLimitCount times, each inside a network performance counter. With a
        /// limit of 3, a recoverable failure on attempt 1 leaves 2 retries, so the marshaller and
        /// transport are rebuilt. After a failure on attempt 2 one retry remains, and the transport
        /// is kept only if socket pooling is on and the error was a socket read error. A failure on
        /// attempt 3 is rethrown. Non-recoverable errors are rethrown at once, and a limit of zero
        /// or less returns null.
        /// </summary>
        protected XmlMessage[] sendAndReceiveXmlMessage(XmlMessage request, AccessToken accessToken)
        {
            requestClass = request.GetType().ToString();
            WingTraceHelper.LaunchTracer.WriteVerbose("sendAndReceiveXmlMessage: request={0}, accessToken={1}", request, accessToken);

            for (int requestRetryCount = 0; requestRetryCount < requestLimitCount; requestRetryCount++)
            {
                try
                {
                    using(new WingNetworkPerformanceCounter(RequestingApplication, ObrotroServer))
                    {
                        trTransport.sendRequestPacket(marshaller, request, accessToken);
                        XmlMessage[] response = trTransport.receiveResponsePacket(marshaller);
                        return response;
                    }
                }
                catch (WireException e)
                {
                    e.RequestClass = request.GetType().ToString();
                    WingTraceHelper.LaunchTracer.WriteError("sendAndReceive: exception={0}", e);
                    var remainingRetries = requestLimitCount - (requestRetryCount + 1);
                    if (remainingRetries <= 0 || !IsRecoverableNetworkError(e))
                    {
                        throw;
                    }

                    initializeMarshaller();
                    
                    if (retryShouldReInitTransport(remainingRetries, e))
                    {
                        trTransport.closeStream();
                        trTransport.initializeTransport();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Only read, write, premature-end, HTTP-syntax and XML-parse errors count as recoverable;
        /// ids are compared ignoring case.
        /// </summary>
        private static bool IsRecoverableNetworkError(WireException e)
        {
            return e.ErrorId.EqualsIgnoreCase(WireException.ErrorId_ServerReadError) 
                || e.ErrorId.EqualsIgnoreCase(WireException.ErrorId_ServerReadErrorSsl) 
                || e.ErrorId.EqualsIgnoreCase(WireException.ErrorId_ServerWriteError)
                || e.ErrorId.EqualsIgnoreCase(WireException.ErrorId_PrematurePacketEnd)
                || e.ErrorId.EqualsIgnoreCase(WireException.ErrorId_BadHTTPSyntax)
                || e.ErrorId.EqualsIgnoreCase(WireException.ErrorId_XmlParserErrorGeneric)
                || e.ErrorId.EqualsIgnoreCase(WireException.ErrorId_XmlParserErrorBadXml);
        }

        private static bool IsSocketReadError(WireException e)
        {
            return e.ErrorId.EqualsIgnoreCase(WireException.ErrorId_ServerReadError)
                || e.ErrorId.EqualsIgnoreCase(WireException.ErrorId_ServerReadErrorSsl);
        }

        /// <summary>
        /// Returns false only on the final retry, with socket pooling enabled, after a socket read
        /// error; otherwise the stream is closed and the transport re-initialised.
        /// </summary>
        private bool retryShouldReInitTransport(int remainingAttempts, WireException e)
        {
            var isLastAttempt = remainingAttempts == 1;
            var isSocketPoolingEnabled = ioConfig.SocketFactory.IsSocketPoolingEnabled;
            var reInitTransport = !isLastAttempt || !isSocketPoolingEnabled || !IsSocketReadError(e);
            return reInitTransport;
        }

        protected virtual XmlMessage[] sendAndReceiveXmlMessage(XmlMessage request)
        {
            return sendAndReceiveXmlMessage(request, null);
        }

        private void initializeMarshaller()
        {
            marshaller = getProtocolMarshaller();
            if (marshaller == null)
            {
                throw new InternalException(InternalException.ErrorId_InternalError);
            }
        }

        protected void handleResponseError(XmlMessage response)
        {
            handleResponseError(response, null);
        }

        /// <summary>
        /// Wraps the response's ErrorId with the request class and the args, and passes the result
        /// to ErrorResponsePacket.handleError.
        /// </summary>
        protected void handleResponseError(XmlMessage response, params string[] args)
        {
            XmlServiceErrorInfo errorInfo = createErrorInfoFromResponse(response);
            errorInfo.Arguments = args;

            ErrorResponsePacket.handleError(errorInfo);
        }

        protected virtual XmlServiceErrorInfo createErrorInfoFromResponse(XmlMessage response)
        {
            // A missing or non-string ErrorId field becomes null.
            string errorId = response.getObjectField(ERROR_ID) as string;
            return new XmlServiceErrorInfo(requestClass, errorId);
        }
    }
}
