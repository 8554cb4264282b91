/*
 * Sends one marshalled XML request over HTTP and reads back one parsed XML reply. The abstract
 * base keeps the connection settings, builds RequestUrl and turns parser and HTTP failures into
 * WireException. It has two subclasses. CtxTransactionTransport writes raw HTTP/1.1 headers and
 * body over an ObrotroHttpStream, either directly or through an ssl relay.
 * DotNetTransactionTransport posts with HttpWebRequest and can attach credentials or impersonate a
 * Windows identity. The expected order is initialize, then sendRequestPacket, then
 * receiveResponsePacket, then closeStream. Each receive reads the reply to the most recent send.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

using com.obrotro.xml.rt;
using com.obrotro.wing.core.xmlclient.io;
using com.obrotro.wing.core.xmlclient.types;
using com.obrotro.wing.core.xmlclient.util;
using Obrotro.DeliveryServices.WingImpl.Adaptors;
using com.obrotro.wing.util;
using Private.Logging;

using com.obrotro.authentication.tokens;
using System.Security.Principal;
using System.Net.Security;
using WingPerformanceCounters;

namespace com.obrotro.wing.core.xmlclient.transactions {
    /// <summary>
    /// All fields are set only by initialize. Subclasses read them in initializeTransport and when
    /// sending.
    /// </summary>
    public abstract class TransactionTransport {
        protected IOConfig    ioConfig;
        protected String      transport;
        protected int         obrotroServerTcpPort;
        protected String      servicePath;
        protected String      integratedServicePath;
        protected String      sslServer;
        protected int         sslServerTcpPort;

        public string ObrotroServer { get; protected set; }
        public string RequestUrl { get; protected set; }

        /// <summary>
        /// Called at the end of initialize, after every field and the default RequestUrl are set.
        /// It must create whatever the send and receive calls need, or throw.
        /// </summary>
        protected internal abstract void initializeTransport();
        /// <summary>
        /// Resolves hostAddress, so the ssl branch checks the relay. A resolution failure surfaces
        /// as an exception that callers turn into a WireException.
        /// </summary>
        protected void CheckHostVisible(string hostAddress) {
            // The resolved addresses are discarded. The call matters only because it throws when
            // the name cannot be resolved.
            Dns.GetHostAddresses(hostAddress);
        }
        protected void setRequestURL(bool isIntegrated) {
            if (transport == null) {
                throw new InvalidOperationException("Transport cannot be null. Make sure transport is properly initialized.");
            }
            
            RequestUrl = transport.ToLower() + "://" + ObrotroServer;

            // Only port 80 is left out, whatever the scheme, so an https URL on port 443 still
            // shows ":443".
            if (obrotroServerTcpPort != 80) {
                RequestUrl += ":" + obrotroServerTcpPort;
            }
            
            RequestUrl += (isIntegrated ? integratedServicePath : servicePath);
        }
        /// <summary>
        /// Subclass setup runs last, so initializeTransport already sees the stored fields and a
        /// servicePath-based RequestUrl.
        /// </summary>
        internal void initialize(IOConfig ioConfig, String transport, String obrotroServer, int obrotroServerTcpPort, String servicePath, String integratedServicePath, String sslServer, int sslServerTcpPort) {
            // The transport name is matched case-insensitively against http, ssl and https.
            // Anything else, including null, is rejected here before any field is stored.
            if (!Strings.EqualsIgnoreCase("http", transport) && !Strings.EqualsIgnoreCase("ssl", transport) && !Strings.EqualsIgnoreCase("https", transport)) {
                throw new InternalException(InternalException.ErrorId_InternalError, transport);
            }
            this.ioConfig = ioConfig;
            this.transport = transport;
            ObrotroServer = obrotroServer;
            this.obrotroServerTcpPort = obrotroServerTcpPort;
            this.servicePath = servicePath;
            this.integratedServicePath = integratedServicePath;
            this.sslServer = sslServer;
            this.sslServerTcpPort = sslServerTcpPort;
            setRequestURL(false);
            this.initializeTransport();
        }
        // closeStream() is called by client to indicate that it has read all the data
        // from the response packet (header)
        internal void closeStream() {
            // Passing false lets the subclass keep the underlying connection for reuse.
            closeStream(false);
        }
        public abstract void closeStream(bool bDestroyConnection);

        protected internal abstract void sendRequestPacket (XmlMarshall marshaller, XmlMessage request, AccessToken accessToken);
        public abstract XmlMessage receiveResponsePacketImpl(XmlMarshall marshaller);

        /// <summary>
        /// The result always has two slots. Slot 0 holds the parsed message and slot 1 is always
        /// null. A null message is never returned; it is turned into a WireException chosen from
        /// the marshaller's last parser exception.
        /// </summary>
        internal XmlMessage[] receiveResponsePacket(XmlMarshall marshaller) {
            XmlMessage[] response = new XmlMessage[2];

            XmlMessage xmlMessage = receiveResponsePacketImpl(marshaller);
            WingTraceHelper.NetworkTracer.WriteVerbose("receiveResponsePacket: messageReceived = {0}", xmlMessage);

            if (xmlMessage != null) {
                response[0] = xmlMessage;
                response[1] = null;
            }
            else {
                Exception lastParserException = marshaller.GetLastParserException();
                WingTraceHelper.NetworkTracer.WriteError("receiveResponsePacket: LastParserException = {0}", lastParserException);

                if (lastParserException == null) {
                    throw new WireException(WireException.ErrorId_XmlParserErrorGeneric);
                }
                // The exception type is matched by its full name as a string, not by a .NET type.
                if (lastParserException.GetType().ToString().Equals("java.io.FileNotFoundException")) {
                    String errorMessage = lastParserException.Message;
                    int lastDtdIndex = errorMessage.LastIndexOf(".");
                    int length = errorMessage.Length;
                    // Checks that the text after the last dot starts with ".dtd". Example: "cannot
                    // open x.dtd" gives NoDtd, while "x.xml" gives the generic error. The bound
                    // check keeps Substring in range when the dot is near the end.
                    if (lastDtdIndex != -1 && (lastDtdIndex + 4) <= length && Strings.EqualsIgnoreCase(errorMessage.Substring(lastDtdIndex, 4), ".dtd")) {
                        throw new WireException(WireException.ErrorId_XmlParserErrorNoDtd, errorMessage);
                    }
                    else {
                        throw new WireException(WireException.ErrorId_XmlParserErrorGeneric);
                    }
                }
                else if (lastParserException is XmlException) {
                    throw new WireException(WireException.ErrorId_XmlParserErrorBadXml);
                }
                else {
                    throw new WireException(WireException.ErrorId_XmlParserErrorGeneric);
                }
            }
            return response;
        }

        // When http error packet is found, handleHttpErrorPacket() throws WireException 
        // with a detailed error message from options available.
        internal void handleHttpErrorPacket(int httpErrorStatus, String httpReasonPhrase) {
            WingTraceHelper.NetworkTracer.WriteInformation("httpErrorStatus={0}", httpErrorStatus);
            switch (httpErrorStatus)
            {
                case (int)HttpStatusCode.NotFound:
                    throw new WireException(WireException.ErrorId_HttpErrorPacket404, httpErrorStatus, httpReasonPhrase);
                case (int)HttpStatusCode.MethodNotAllowed:
                    throw new WireException(WireException.ErrorId_HttpErrorPacket405, httpErrorStatus, httpReasonPhrase);
                case (int)HttpStatusCode.NotAcceptable:
                    throw new WireException(WireException.ErrorId_HttpErrorPacket406, httpErrorStatus, httpReasonPhrase);
                case (int)HttpStatusCode.Conflict:
                    throw new WireException(WireException.ErrorId_HttpErrorPacket409, httpErrorStatus, httpReasonPhrase);
                case (int)HttpStatusCode.LengthRequired:
                    throw new WireException(WireException.ErrorId_HttpErrorPacket411, httpErrorStatus, httpReasonPhrase);
                case (int)HttpStatusCode.RequestEntityTooLarge:
                    throw new WireException(WireException.ErrorId_HttpErrorPacket413, httpErrorStatus, httpReasonPhrase);
                // Error in receiving response from upstream server.
                case (int)HttpStatusCode.ServiceUnavailable:
                    throw new WireException(WireException.ErrorId_HttpErrorPacket503, httpErrorStatus, httpReasonPhrase);
                default:
                    throw new WireException(WireException.ErrorId_HttpErrorPacket, httpErrorStatus, httpReasonPhrase);
            }           
        }
    }

    /// <summary>
    /// Hand-built HTTP/1.1 transport over ObrotroHttpStream. It supports http, https and an ssl
    /// relay, and always posts to servicePath, never the integrated path.
    /// </summary>
    internal class CtxTransactionTransport : TransactionTransport {
        /// <summary>
        /// Stays null until initializeTransport succeeds. closeStream checks for null, but send and
        /// receive use it directly, so initialize must come first.
        /// </summary>
        private ObrotroHttpStream pnStream = null;

        public CtxTransactionTransport() {
            WingTraceHelper.NetworkTracer.WriteVerbose("CtxTransactionTransport.ctor()");
        }

        /// <summary>
        /// For http and https, the server name is resolved and then connected to directly, with TLS
        /// when the transport is https. For ssl, the relay name must be present and resolvable, and
        /// both the target server and the relay are passed to the stream.
        /// </summary>
        protected internal override void initializeTransport() {
            WingTraceHelper.NetworkTracer.WriteVerbose("CtxTransactionTransport.initializeTransport()");
            if (Strings.EqualsIgnoreCase(transport, "http") || Strings.EqualsIgnoreCase(transport, "https")) {
                try {
                    CheckHostVisible(ObrotroServer);
                }
                catch (Exception e) {
                    WingTraceHelper.NetworkTracer.WriteError("initializeTransport: exception=", e);
                    throw new WireException(WireException.ErrorId_UnknownHost, ObrotroServer);
                }

                pnStream = new ObrotroHttpStream(ioConfig, ObrotroServer, obrotroServerTcpPort, Strings.EqualsIgnoreCase(transport, "https"));
            }
            else if (Strings.EqualsIgnoreCase(transport, "ssl")) {
                if (sslServer == null) {
                    throw new InternalException(InternalException.ErrorId_InternalError);
                }
                try {
                    CheckHostVisible(sslServer);
                }
                catch (Exception e) {
                    WingTraceHelper.NetworkTracer.WriteError("initializeTransport: exception=", e);
                    throw new WireException(WireException.ErrorId_UnknownRelayServer, sslServer);
                }
                pnStream = new ObrotroHttpStream(ioConfig, ObrotroServer, obrotroServerTcpPort, sslServer, sslServerTcpPort);
            }
        }
      
        public override void closeStream(bool bDestroyConnection) {
            if (pnStream != null) {
                pnStream.close(bDestroyConnection);
            }
        }

        /// <summary>
        /// UTF-8 without a byte-order mark keeps the written bytes equal to the encoded array, so
        /// the Content-Length header matches the body.
        /// </summary>
        private static readonly Encoding encoding = new UTF8Encoding(false);

        /// <summary>
        /// The headers must go out before the body. Content-Length is the byte count, not the
        /// character count; for example "é" is one character but two bytes.
        /// </summary>
        protected internal override void sendRequestPacket (XmlMarshall marshaller, XmlMessage xmlRequest, AccessToken accessToken) {
            String xmlArray = marshaller.MarshallMessageUTF8(xmlRequest);
            byte[] xmlArrayBytes = encoding.GetBytes(xmlArray);

            sendTransportHeaders(xmlArrayBytes.Length);
            pnStream.outStream.writeArray(xmlArrayBytes);
            pnStream.outStream.flush();
        }

        public override XmlMessage receiveResponsePacketImpl(XmlMarshall marshaller) {
            // Reading the headers first means a non-OK status throws here, before any XML parsing
            // is tried.
            receiveTransportHeaders();
            CharlotteXmlInputStream charlotteStream = new CharlotteXmlInputStream(pnStream.inStream);
            return marshaller.ParseXmlStream(charlotteStream);
        }
        
        // Sets appropriate HTTP headers before sending request.
        private void sendTransportHeaders(int contentLength) {
            HttpRequestPacket packet = new HttpRequestPacket(pnStream.outStream);
            // The request line carries only the relative servicePath. The integrated path is never
            // used by this transport.
            packet.RequestURI = servicePath;
            packet.ContentType = HttpPacket.HTTP_CONTENTTYPE_CHARLOTTE;
            packet.ContentLength = contentLength;
            packet.Host = getHostAndPortString(ObrotroServer, obrotroServerTcpPort);  // Http 1.1 requires host header                            
            // Declares keep-alive so the same stream can carry later requests.
            packet.KeepAlive = true; // Http 1.1 requires a persistent connection
            
            packet.writeHeaders();
        }

        /// <summary>
        /// A name containing a colon is treated as an IPv6 literal and bracketed. Example:
        /// ("fe80::1", 443) gives "[fe80::1]:443", and ("h", 80) gives "h:80".
        /// </summary>
        private static string getHostAndPortString(string obrotroServer, int tcpPort) {
            string format = obrotroServer.Contains(":") ? "[{0}]:{1}" : "{0}:{1}";
            return string.Format(format, obrotroServer, tcpPort);
        }

        // Gets response headers by doing handshaking and checks for any error
        private void receiveTransportHeaders() {    
            // Interim 100 Continue replies are skipped by reading the next header block from the
            // same stream until a final status arrives.
            HttpResponsePacket packet = new HttpResponsePacket(pnStream.inStream);
            packet.processHeaders();
            
            // reprocess if we've got a 100 Continue response
            while (packet.isStatusContinue()) {
                packet.processHeaders();
            }

            // if we got an 'Connection: Close' header, close the connection
            if (packet.getCloseConnection()) {
                // Marks the stream so the next close tears down the connection instead of keeping
                // it for reuse.
                WingPrivateLogger.LogUnexpectedClosedConnection();
                pnStream.destroyOnClose();
            }
            //  Check if everything is well!
            if (!packet.isStatusOK()) {
                handleHttpErrorPacket(packet.Status, packet.getReasonPhrase());
            }
        }
    }

    /// <summary>
    /// The HttpWebRequest made by sendRequestPacket is held in a field and read by
    /// receiveResponsePacketImpl. That makes one instance serve one request at a time, with each
    /// receive following its send.
    /// </summary>
    class DotNetTransactionTransport : TransactionTransport {
        private HttpWebRequest request;
        /// <summary>
        /// The initializer is always replaced by the constructor argument.
        /// </summary>
        private readonly bool useIntegratedUrl = true;
        public static readonly String HTTP_CONTENTTYPE_CHARLOTTE = "text/xml";

        public DotNetTransactionTransport(bool useIntegratedUrl) {
            this.useIntegratedUrl = useIntegratedUrl;
        }

        /// <summary>
        /// Only http and https are accepted, and ssl ends in InternalException. The URL set here is
        /// provisional, because sendRequestPacket recomputes it.
        /// </summary>
        protected internal override void initializeTransport() {
            setRequestURL(useIntegratedUrl);

            if (Strings.EqualsIgnoreCase(transport, "http") || Strings.EqualsIgnoreCase(transport, "https")) {
                try {
                    CheckHostVisible(ObrotroServer);
                }
                catch (Exception e) {
                    WingTraceHelper.Tracer.WriteError("initializeTransport: exception={0}", e);
                    throw new WireException(WireException.ErrorId_UnknownHost, ObrotroServer);
                }
            }
            else {
                throw new InternalException(InternalException.ErrorId_InternalError);
            }
        }

        private static readonly Encoding encoding = new UTF8Encoding(false);

        protected internal override void sendRequestPacket (XmlMarshall marshaller, XmlMessage xmlRequest, AccessToken accessToken) {
           
            // The URL is recomputed again below once it is known whether credentials were built.
            // That later value is the one the request uses.
            setRequestURL(useIntegratedUrl && accessToken != null);
            
            String xmlArray = marshaller.MarshallMessageUTF8(xmlRequest);
            byte[] xmlArrayBytes = encoding.GetBytes(xmlArray);

            WingTraceHelper.NetworkTracer.WriteError("sendRequestPacket: accessToken={0}", accessToken == null ? null : accessToken.GetType().Name);
            WingTraceHelper.NetworkTracer.WriteError("sendRequestPacket: xmlArrayLength={0}", xmlArrayBytes.Length);

            try {
                ICredentials creds = null;
                // A WindowsToken impersonation is undone in the finally block even when building
                // or sending the request throws. The thread's identity therefore never stays
                // changed after this method.
                System.Security.Principal.WindowsImpersonationContext impersonationContext = null;
                try {
                    // Credentials are built only in integrated mode with a token of a recognised
                    // type. Any other token type leaves creds null and the request goes out
                    // anonymously.
                    if (useIntegratedUrl && accessToken != null) {
                        if (accessToken is UPNCredentials) {
                            WingTraceHelper.NetworkTracer.WriteVerbose("sendRequestPacket: UPNCredentials");
                            UPNCredentials upnCredentials = (UPNCredentials)accessToken;
                            creds = new NetworkCredential(upnCredentials.UPN, upnCredentials.Password);
                        }
                        else if (accessToken is UserDomainPasswordCredentials) {
                            WingTraceHelper.NetworkTracer.WriteVerbose("sendRequestPacket: UserDomainPasswordCredentials");
                            UserDomainPasswordCredentials userPasswordCredentials = (UserDomainPasswordCredentials)accessToken;
                            creds = new NetworkCredential(userPasswordCredentials.User, userPasswordCredentials.Password, userPasswordCredentials.Domain);
                        }
                        else if (accessToken is WindowsToken) {
                            WindowsToken windowsToken = (WindowsToken)accessToken;
                            WingTraceHelper.NetworkTracer.WriteVerbose("sendRequestPacket: identity before impersonation: " + GetCurrentUserName());
                            // Impersonating makes DefaultCredentials refer to the token's identity
                            // while the request is created and its body written.
                            impersonationContext = windowsToken.WindowsIdentity.Impersonate();
                            creds = CredentialCache.DefaultCredentials;
                        }
                    }
                    WingTraceHelper.NetworkTracer.WriteVerbose("sendRequestPacket: identity before web request: " + GetCurrentUserName());
                    // The integrated path is used only when credentials exist. Example: integrated
                    // mode with an unrecognised token type posts to servicePath.
                    setRequestURL(creds != null);
                    WingTraceHelper.NetworkTracer.WriteVerbose("sendRequestPacket: creating HttpWebRequest for: " + RequestUrl);
                    // A new request is made on each send, replacing the one any earlier send
                    // stored.
                    request = (HttpWebRequest)WebRequest.Create(RequestUrl);
                    request.ProtocolVersion = new System.Version(1, 1);
                    request.Method = "POST";
                    request.ContentType = HTTP_CONTENTTYPE_CHARLOTTE;
                    request.KeepAlive = true; // Http 1.1 requires a persistent connection

                    request.ContentLength = xmlArrayBytes.Length;

                    if (creds != null) {
                        request.Credentials = creds;
                    }

                    // Disposing the request stream finishes sending the body. The response is
                    // fetched later by receiveResponsePacketImpl.
                    using (Stream stream = request.GetRequestStream()) {                        
                        stream.Write(xmlArrayBytes, 0, xmlArrayBytes.Length);
                        stream.Flush();
                    }
                }
                finally {
                    if (impersonationContext != null) {
                        impersonationContext.Undo();
                        impersonationContext.Dispose();
                    }
                }
            }
            catch (WebException we) {
                WingTraceHelper.NetworkTracer.WriteError("sendRequestPacket: exception=", we);
                throw new WireException(WireException.ErrorId_ConnectionRefused, ObrotroServer, obrotroServerTcpPort);
            }

            WingTraceHelper.NetworkTracer.WriteVerbose("sendRequestPacket: identity after web request: " + GetCurrentUserName());
        }

        /// <summary>
        /// Used only for trace text. It returns "" when no current identity is available.
        /// </summary>
        private static string GetCurrentUserName() {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            if (identity == null) {
                return "";
            }
            return identity.Name;
        }

        public override XmlMessage receiveResponsePacketImpl(XmlMarshall marshaller) {
            XmlMessage xmlMessage = null;
            WebResponse response = null;
            Stream stream = null;
            try {
                // Uses the request stored by the latest sendRequestPacket, which must have run on
                // this instance.
                response = request.GetResponse();
                stream = response.GetResponseStream();

                // HTTP service has already stripped off the charlotte-stream coding possibly applied.
                // Hence must check for the charlotte coding value only if the transfer encoding is not chunked.
                string transferEncoding = response.Headers["Transfer-Encoding"];
                string transferCoding = response.Headers["Transfer-Coding"];
                // The extra decoding is applied only when the server marks a chunked
                // Transfer-Coding that HttpWebRequest has not already removed under
                // Transfer-Encoding. In that case the body is de-chunked and wrapped in
                // CharlotteXmlInputStream.
                if (Strings.EqualsIgnoreCase("chunked", transferCoding)
                    && !Strings.EqualsIgnoreCase("chunked", transferEncoding)) {
                    HttpDataInputStream httpStream = new HttpDataInputStream(stream, false);
                    httpStream.setChunking(true, -1);  // By default, don't allow any specific request chunking.
                    stream = new CharlotteXmlInputStream(httpStream);
                }

                // Send the stream handle retrieved from WebResponse object to XML parser. 
                xmlMessage = marshaller.ParseXmlStream(stream);


            }
            catch (WebException webException)
            {
                // A protocol error with an HTTP reply ends in handleHttpErrorPacket's
                // WireException. Any other WebException status is caught without rethrowing, so
                // xmlMessage stays null and receiveResponsePacket then reports a parser error.
                if (webException.Status == WebExceptionStatus.ProtocolError)
                {

                    if (webException.Response is HttpWebResponse)
                    {
                        using (HttpWebResponse httpResponse = (HttpWebResponse)webException.Response) {
                            WingTraceHelper.NetworkTracer.WriteError("receiveResponsePacketImpl: status code={0}, description={1}",
                                httpResponse.StatusCode, httpResponse.StatusDescription);
                            handleHttpErrorPacket((int)httpResponse.StatusCode, httpResponse.StatusDescription);  //throws WireException
                        }
                    }
                    else
                    {
                        throw new InternalException(InternalException.ErrorId_InternalError);
                    }
                }
            }
            finally { //  Ensure stream and response resources are shut down.
                // The stream is closed before the response. An IOException on close is ignored so
                // that the response still gets closed and any earlier exception is not replaced.
                try {
                    if (stream != null) {
                        stream.Close();
                    }
                } catch (IOException) { }
                if (response != null) {
                    response.Close();
                }
            }
            return xmlMessage;
        }

        /// <summary>
        /// Nothing to release here, because receiveResponsePacketImpl already closes the response
        /// and its stream each time.
        /// </summary>
        public override void closeStream(bool bDestroyConnection) {
        }
    }
}
