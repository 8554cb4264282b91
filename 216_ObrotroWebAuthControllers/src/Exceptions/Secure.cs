using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Web;
using System.Web.Mvc;
using System.Web.UI;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;
using Obrotro.DeliveryServicesClients.Authentication.Exceptions;
using Obrotro.Web.DeliveryServicesProxy.Logging;

namespace Obrotro.Web.AuthControllers.Exceptions {

    /// <summary>
    /// The InvalidPrimaryTokenException is thrown when the supplied 
    /// primary token is not authentic.
    /// </summary>
    public class InvalidPrimaryTokenException : Exception {
        /// <summary>
        /// Constructs an InvalidPrimaryTokenException.
        /// </summary>
        public InvalidPrimaryTokenException() : base("The primary token is invalid") {
        }

        /// <summary>
        /// Constructs an InvalidPrimaryTokenException.
        /// </summary>
        /// <param name="reason">An additional reason that should be
        /// added to the message.  This reason will be enclosed in
        /// brackets.</param>
        public InvalidPrimaryTokenException(string reason) : 
               base("The primary token is invalid (" + reason + ")") {
        }
    }
}
namespace Obrotro.Web.AuthControllers.Helpers {
    /// <summary>
    /// The AuthenticationLogoffActionResult represents an empty body.
    /// </summary>
    public class AuthenticationLogoffActionResult : ActionResult {
        /// <summary>
        /// The content-type that should be used.
        /// </summary>
        public const string ContentType = 
            "application/vnd.obrotro.webreceiver.authenticationlogoffresponse+xml";

        /// <summary>
        /// Called when the controller is executed.  This method empties the 
        /// content of the response and sets the mime type.
        /// </summary>
        /// <param name="context">The controller context.</param>
        public override void ExecuteResult(ControllerContext context) {
            // The response is taken from the controller context; nothing is written to the body
            // after it is cleared below.
            HttpResponseBase response = context.HttpContext.Response;
            // The status is forced to 200 even if an earlier step set another code, so the client
            // always sees a logoff as successful.
            response.StatusCode = 200;
            // ClearContent discards any body already buffered but leaves headers in place. The
            // content type set next is therefore the one that goes out, with an empty body.
            response.ClearContent();
            response.ContentType = ContentType;
        }
    }
    /// <summary>
    /// Base class for proxy forms.
    /// </summary>
    public abstract class ProxyFormsViewBase : ViewPage {
        /// <summary>
        /// Called when the page is loaded.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        protected override void OnLoad(EventArgs e) {
            // The XML content type is set before base.OnLoad raises the Load event, so any Load
            // handler sees it and can still replace it.
            Response.ContentType = "application/xml";
            base.OnLoad(e);
        }

        /// <summary>
        /// Renders the XML text, trimming the rendered text.
        /// </summary>
        /// <param name="writer">The textwriter.</param>
        protected override void Render(HtmlTextWriter writer){
            // The page is rendered into an in-memory buffer first so the whole output can be
            // trimmed before anything reaches the real writer. The full page is held as one string
            // while this happens.
            using (HtmlTextWriter innerWriter = new HtmlTextWriter(new StringWriter())){
                base.Render(innerWriter);
                // InnerWriter is the StringWriter created above, so ToString returns everything
                // base.Render wrote.
                string renderedText = innerWriter.InnerWriter.ToString();
                // Leading or trailing whitespace left by the view markup is dropped, because an
                // XML declaration is only valid as the very first characters of a document. For
                // example, "\r\n<?xml ...?><root/>\r\n" is written as "<?xml ...?><root/>".
                writer.Write(renderedText.Trim());
            }
        }
    }
}
namespace Obrotro.Web.AuthControllers.Logging {
    /// <summary>
    /// Encapsulates logging in this application.
    /// </summary>
    [LoggingConstantsClass]
    public class AuthManagerLogger {
        /// <summary>
        /// Constructs an AuthManagerLogger instance using specified tracesource to log messages.
        /// </summary>
        /// <param name="traceSource">The TraceSource to log messages to.</param>
        public AuthManagerLogger(TraceSource traceSource) {
            // Every Log method writes through this one wrapper around the given TraceSource.
            _logger = new CommonLogger(traceSource);
        }

        /// <summary>
        /// Raises the FailureToEnumerateAuthenticationProtocolsMessage event.
        /// </summary>
        /// <param name="ex">The exception that is to be logged.</param>
        public void LogFailureToEnumerateAuthenticationProtocols(Exception ex) {
            // The format call passes no arguments, so the resource text comes back unchanged. Any
            // {n} placeholder in that text would make String.Format throw FormatException before
            // anything is logged.
            string message = String.Format(Properties.Resources.FailureToEnumerateAuthenticationProtocolsMessage, new object[0]);
            _logger.LogMessage(FailureToEnumerateAuthenticationProtocolsId, 
                               AuthManagerCategoryId, 
                               MessageType.Warning, 
                               ex, 
                               message);
        }

        /// <summary>
        /// Raises the AGBasicLoginFailure event.
        /// </summary>
        /// <param name="ex">The exception raised by AGBasic invocation</param>
        public void LogAGBasicLoginFailure(Exception ex) {
            // The text goes to the logger as is. The exception is passed separately so the logger
            // can record it alongside the message.
            string message = Properties.Resources.AGBasicLoginFailureMessage;

            _logger.LogMessage(AGBasicLoginFailureId, 
                               AuthManagerCategoryId, 
                               MessageType.Warning, 
                               ex, 
                               message);
        }

        /// <summary>
        /// Raises the AGBasicClientNotAvailable event.
        /// </summary>
        public void LogAGBasicClientNotAvailable() {
            string message = Properties.Resources.AGBasicClientNotAvailableMessage;

            // There is no exception for this event, so null is passed in its place.
            _logger.LogMessage(AGBasicClientNotAvailableId, 
                               AuthManagerCategoryId, 
                               MessageType.Warning, 
                               null, 
                               message);
        }

        /// <summary>
        /// Raises the AGBasicProtocolNotAvailable event.
        /// </summary>
        public void LogAGBasicProtocolNotAvailable() {
            string message = Properties.Resources.AGBasicProtcolNotAvailableMessage;

            // There is no exception for this event, so null is passed; the resource name is
            // spelled as it stands in the resource file.
            _logger.LogMessage(AGBasicProtocolNotAvailableId, 
                               AuthManagerCategoryId, 
                               MessageType.Warning, 
                               null, 
                               message);
        }

        /// <summary>
        /// Raises the NetworkFailureDuringAuthentication event.
        /// </summary>
        /// <param name="webException">The web exception raised during
        /// authentication</param>
        public void LogNetworkFailureDuringAuthentication(WebException webException) {
            // The WebExceptionStatus fills {0}. For a timeout the text becomes "Web exception from
            // web request. Timeout". A null webException throws NullReferenceException here, so
            // nothing is logged.
            string message = String.Format(
                Properties.Resources.WebExceptionDuringAuthenticationMessage,
                webException.Status);
            _logger.LogMessage(NetworkFailureDuringAuthenticationId, 
                               AuthManagerCategoryId, 
                               MessageType.Warning, 
                               webException, 
                               message);
        }

        /// <summary>
        /// Raises the UnexpectedResponseDuringAuthentication event.
        /// </summary>
        /// <param name="ex">The exception raised during authentication.</param>
        public void LogUnexpectedResponseDuringAuthentication(Exception ex) {
            // The text goes to the logger unformatted, with the exception passed as its own
            // argument.
            string message = Properties.Resources.UnexpectedAuthenticationResponseMessage;
            _logger.LogMessage(UnexpectedResponseDuringAuthenticationId, 
                               AuthManagerCategoryId, 
                               MessageType.Warning, 
                               ex, 
                               message);
        }

        /// <summary>
        /// Raises the GeneralFailureDuringAuthentication event.
        /// </summary>
        /// <param name="ex">The exception raised during authentication.</param>
        public void LogGeneralFailureDuringAuthentication(Exception ex) {
            string message = Properties.Resources.GeneralExceptionDuringAuthentication;
            _logger.LogMessage(GeneralFailureDuringAuthenticationId, 
                               AuthManagerCategoryId, 
                               MessageType.Warning, 
                               ex, 
                               message);
        }

        /// <summary>
        /// Raises the ExplicitProtocolNotAvailable event.
        /// </summary>
        /// <param name="protocolNotAvailableException">The ProtocolNotAvailableException.</param>
        public void LogExplicitProtocolNotAvailable(
               ProtocolNotAvailableException protocolNotAvailableException) {
            // The exception is passed whole so its details are recorded with the fixed message
            // text.
            string message = Properties.Resources.ExplicitProtocolNotAvailableMessage;

            _logger.LogMessage(ExplicitProtocolNotAvailableId, 
                               AuthManagerCategoryId, 
                               MessageType.Warning, 
                               protocolNotAvailableException, 
                               message);
        }

        /// <summary>
        /// Raises the FailureToInitialiseExplicitClient event.
        /// </summary>
        /// <param name="ex">The exception raised when initialising client.</param>
        public void LogFailureToInitialiseExplicitClient(Exception ex) {
            string message = Properties.Resources.LogFailureToInitialiseExplicitClientMessage;
            _logger.LogMessage(FailureToInitialiseExplicitClientId, 
                               AuthManagerCategoryId, 
                               MessageType.Warning, 
                               ex, 
                               message);
        }

        /// <summary>
        /// Raises the NullChallengeDuringProtocolEnumeration event.
        /// </summary>
        /// <param name="nullChallengeException">The NullChallengeException.</param>
        public void LogNullChallengeDuringProtocolEnumeration(
               NullChallengeException nullChallengeException) {
            string message = Properties.Resources.NullChallengeDuringProtocolEnumerationMessage;
            _logger.LogMessage(NullChallengeDuringProtocolEnumerationId, 
                               AuthManagerCategoryId,
                               MessageType.Warning, 
                               nullChallengeException, 
                               message);
        }

        /// <summary>
        /// Raises the ResourceTokenRequestFailure event.
        /// </summary>
        /// <param name="ex">The exception raised requesting a security token.</param>
        public void LogResourceTokenRequestFailure(Exception ex) {
            string message = Properties.Resources.ResourceTokenRequestFailureMessage;
            _logger.LogMessage(ResourceTokenRequestFailureId, 
                               AuthManagerCategoryId, 
                               MessageType.Warning, 
                               ex, 
                               message);
        }

        /// <summary>
        /// Raises the LogoffFailure event.
        /// </summary>
        /// <param name="ex">The exception raised during logoff.</param>
        public void LogLogoffFailure(Exception ex) {
            string message = Properties.Resources.LogoffFailureMessage;
            _logger.LogMessage(LogoffFailureId, 
                               AuthManagerCategoryId, 
                               MessageType.Warning, 
                               ex, 
                               message);
        }

        /// <summary>
        /// Raises the LogFailureToExtractUserName event.
        /// </summary>
        /// <param name="ex">The exception raised when extracting a username.</param>
        public void LogUserNameFailure(Exception ex) {
            string message = Properties.Resources.UserNameLookupFailedMessage;
            _logger.LogMessage(UserNameLookupFailedId, 
                               AuthManagerCategoryId, 
                               MessageType.Warning, 
                               ex, 
                               message);
        }

        /// <summary>
        /// Raises the LogCredentialUpdateLookupFailure event.
        /// </summary>
        /// <param name="ex">The exception raised when looking up for available credential update protocols.</param>
        public void LogCredentialUpdateLookupFailure(Exception ex)
        {
            string message = Properties.Resources.CredentialUpdateLookupFailedMessage;
            _logger.LogMessage(CredentialUpdateLookupFailedId,
                               AuthManagerCategoryId,
                               MessageType.Warning,
                               ex,
                               message);
        }

        /// <summary>
        /// Raises the LogInvalidPrimaryToken event.
        /// </summary>
        /// <param name="ex">The exception raised.</param>
        internal void LogInvalidPrimaryToken(Exception ex) {
            // This is internal, unlike the other Log methods, so only code in this assembly can
            // raise the invalid-token event (ID 14).
            string message = Properties.Resources.InvalidPrimaryTokenMessage;
            _logger.LogMessage(InvalidPrimaryTokenId, 
                               AuthManagerCategoryId,
                               MessageType.Warning, 
                               ex,
                               message);
        }


        #region Constants
        /// <summary>
        /// All events below are logged under category 3001. Their IDs run from 1 to 15 with no
        /// repeats, so a new event must take an unused number to stay distinguishable from the
        /// others.
        /// </summary>
        [LoggingCategory("WebReceiver Authentication Controller")]
        internal static readonly short AuthManagerCategoryId = 3001;
        /// <summary>
        /// Event ID for when there is an network error during authentication.
        /// </summary>
        public static readonly short NetworkFailureDuringAuthenticationId = 1;

        /// <summary>
        /// Event ID for when there is a general error during authentication.
        /// </summary>
        public static readonly short UnexpectedResponseDuringAuthenticationId = 2;

        /// <summary>
        /// Event ID for when there is a general error during authentication.
        /// </summary>
        public static readonly short GeneralFailureDuringAuthenticationId = 3;

        /// <summary>
        /// Event ID for when an explicit protocol is not available.
        /// </summary>
        public static readonly short ExplicitProtocolNotAvailableId = 4;

        /// <summary>
        /// Event ID for when the explicit auth client could not be initialised.
        /// </summary>
        public static readonly short FailureToInitialiseExplicitClientId = 5;

        /// <summary>
        /// Event ID for when the result of requesting authentication
        /// protocols was in error.
        /// </summary>
        public static readonly short FailureToEnumerateAuthenticationProtocolsId = 6;

        /// <summary>
        /// Event ID for when the NullChallengeException was raised during protocol
        /// enumeration.
        /// </summary>
        public static readonly short NullChallengeDuringProtocolEnumerationId = 7;

        /// <summary>
        /// Event ID for when the AGBasic protocol handler is not available.
        /// </summary>
        public static readonly short AGBasicClientNotAvailableId = 8;

        /// <summary>
        /// Event ID for when the AGBasic protocol is not available.
        /// </summary>
        public static readonly short AGBasicProtocolNotAvailableId = 9;

        /// <summary>
        /// Event ID for when the AGBasic login fails.
        /// </summary>
        public static readonly short AGBasicLoginFailureId = 10;

        /// <summary>
        /// Event ID for when a logoff failure occurs.
        /// </summary>
        public static readonly short LogoffFailureId = 11;

        /// <summary>
        /// Event ID for when requesting a resource token fails.
        /// </summary>
        public static readonly short ResourceTokenRequestFailureId = 12;

        /// <summary>
        /// Event ID for when extracting a username fails.   
        /// </summary>
        public static readonly short UserNameLookupFailedId = 13;

        /// <summary>
        /// Event ID for invalid primary token.
        /// </summary>
        public static readonly short InvalidPrimaryTokenId = 14;

        /// <summary>
        /// Event ID for when looking up credential update protocols fails.
        /// </summary>
        public static readonly short CredentialUpdateLookupFailedId = 15;
        #endregion
        #region Private properties
        /// <summary>
        /// This is set once in the constructor and never replaced.
        /// </summary>
        private readonly CommonLogger _logger;
        #endregion
    }
}
namespace Obrotro.Web.AuthControllers.Properties {
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // This class was auto-generated by the StronglyTypedResourceBuilder
    // class via a tool like ResGen or Visual Studio.
    // To add or remove a member, edit your .ResX file then rerun ResGen
    // with the /str option, or rebuild your VS project.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // The manager is created lazily without a lock. Two threads arriving together may
                // each build one, and the last write wins; either manager reads the same embedded
                // resources.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must match the namespace and file name of the embedded .resx,
                    // or every lookup below fails at run time.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Obrotro.Web.AuthControllers.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                // Null means lookups fall back to the current thread's CurrentUICulture.
                return resourceCulture;
            }
            set {
                // This is static, so setting it changes the culture for every lookup through this
                // class across the whole process, not just the current request.
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to AGBasic client not available, probably because AGBasic protocol not supported by the access gateway..
        /// </summary>
        internal static string AGBasicClientNotAvailableMessage {
            get {
                // GetString returns null if the name is absent from the resources; the message
                // passed to the logger is then null.
                return ResourceManager.GetString("AGBasicClientNotAvailableMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failure during sending AGBasic login request. Exception {0}..
        /// </summary>
        internal static string AGBasicLoginFailureMessage {
            get {
                return ResourceManager.GetString("AGBasicLoginFailureMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to AGBasic protocol not available..
        /// </summary>
        internal static string AGBasicProtcolNotAvailableMessage {
            get {
                return ResourceManager.GetString("AGBasicProtcolNotAvailableMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to determine if credential update protocols are supported. Assuming not supported. Exception {0}..
        /// </summary>
        internal static string CredentialUpdateLookupFailedMessage {
            get {
                return ResourceManager.GetString("CredentialUpdateLookupFailedMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Explicit protocol &apos;{0}&apos; not available; user must select a supported protcol.  AcceptedProtocols: {1}..
        /// </summary>
        internal static string ExplicitProtocolNotAvailableMessage {
            get {
                return ResourceManager.GetString("ExplicitProtocolNotAvailableMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// The text of this resource is consumed only through String.Format with no arguments, so
        /// it must contain no {n} placeholders.
        /// </summary>
        internal static string FailureToEnumerateAuthenticationProtocolsMessage {
            get {
                return ResourceManager.GetString("FailureToEnumerateAuthenticationProtocolsMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Authentication failed with error code {0}..
        /// </summary>
        internal static string GeneralExceptionDuringAuthentication {
            get {
                return ResourceManager.GetString("GeneralExceptionDuringAuthentication", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Primary token invalid.  This can be caused by either the user attempting to access a resource directly without first going through the provided start page, Internet Explorer version number is less than 8.0, Time on the client machine does not match the time on &lt;localfarm&gt; resources, or the number of unused machines in Obrotro Online Plugin is not 0..
        /// </summary>
        internal static string InvalidPrimaryTokenMessage {
            get {
                return ResourceManager.GetString("InvalidPrimaryTokenMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to initialise the explicit auth client. Exception {0}..
        /// </summary>
        internal static string LogFailureToInitialiseExplicitClientMessage {
            get {
                return ResourceManager.GetString("LogFailureToInitialiseExplicitClientMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Logoff failed with exception {0}..
        /// </summary>
        internal static string LogoffFailureMessage {
            get {
                return ResourceManager.GetString("LogoffFailureMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Null challenge reported during protocol enumeration..
        /// </summary>
        internal static string NullChallengeDuringProtocolEnumerationMessage {
            get {
                return ResourceManager.GetString("NullChallengeDuringProtocolEnumerationMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to generate a delivery security token. This may be transient - ie. the user has not yet authenitcated. Exception {0}..
        /// </summary>
        internal static string ResourceTokenRequestFailureMessage {
            get {
                return ResourceManager.GetString("ResourceTokenRequestFailureMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failure getting authentication response: Exception {0}.
        /// </summary>
        internal static string UnexpectedAuthenticationResponseMessage {
            get {
                return ResourceManager.GetString("UnexpectedAuthenticationResponseMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to determine the current username. Exception {0}..
        /// </summary>
        internal static string UserNameLookupFailedMessage {
            get {
                return ResourceManager.GetString("UserNameLookupFailedMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Web exception from web request. {0}.
        /// </summary>
        internal static string WebExceptionDuringAuthenticationMessage {
            get {
                return ResourceManager.GetString("WebExceptionDuringAuthenticationMessage", resourceCulture);
            }
        }
    }
}
namespace Obrotro.Web.AuthControllers.Schemas {
    // 
    // This source code was auto-generated by wsdl, Version=2.0.50727.3038.
    // 
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Web.Services.WebServiceBindingAttribute(Name="AuthenticationServiceSoap", Namespace="http://obrotro.com/SecureAccessManager/AuthenticationService/V3.0")]
    [global::System.Xml.Serialization.XmlIncludeAttribute(typeof(Result))]
    public class AGAuthServiceProxy : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback GetAccessInformationOperationCompleted;
        
        private System.Threading.SendOrPostCallback LogoutOperationCompleted;
        
        public event GetAccessInformationCompletedEventHandler GetAccessInformationCompleted;
        
        public event LogoutCompletedEventHandler LogoutCompleted;
        
        /// <summary>
        /// In the Wrapped, Literal style the three parameters are sent as child elements of a
        /// GetAccessInformation wrapper element in the service namespace. The action URI and the
        /// namespaces must match the remote service exactly.
        /// </summary>
        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://obrotro.com/SecureAccessManager/AuthenticationService/V3.0/GetAccessInfor" +
            "mation", RequestNamespace="http://obrotro.com/SecureAccessManager/AuthenticationService/V3.0", ResponseNamespace="http://obrotro.com/SecureAccessManager/AuthenticationService/V3.0", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetAccessInformationResult GetAccessInformation(string sessionId, string username, string domain) {
            // The array order sessionId, username, domain must match the method's parameter order,
            // because Invoke maps values to the signature by position.
            object[] results = this.Invoke("GetAccessInformation", new object[] {
                        sessionId,
                        username,
                        domain});
            // Element 0 holds the deserialised return value. A SOAP fault surfaces from Invoke as
            // an exception, so this cast is never reached in that case.
            return ((GetAccessInformationResult)(results[0]));
        }
        
        /// <summary>
        /// Every BeginGetAccessInformation call must be paired with EndGetAccessInformation to
        /// obtain the result or the error.
        /// </summary>
        public System.IAsyncResult BeginGetAccessInformation(string sessionId, string username, string domain, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetAccessInformation", new object[] {
                        sessionId,
                        username,
                        domain}, callback, asyncState);
        }
        
        public GetAccessInformationResult EndGetAccessInformation(System.IAsyncResult asyncResult) {
            // EndInvoke rethrows any error from the call, so failures appear here rather than in
            // Begin.
            object[] results = this.EndInvoke(asyncResult);
            return ((GetAccessInformationResult)(results[0]));
        }
        
        public void GetAccessInformationAsync(string sessionId, string username, string domain) {
            this.GetAccessInformationAsync(sessionId, username, domain, null);
        }
        
        public void GetAccessInformationAsync(string sessionId, string username, string domain, object userState) {
            // The completion callback is created on first use and then reused for every later
            // asynchronous call.
            if ((this.GetAccessInformationOperationCompleted == null)) {
                this.GetAccessInformationOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAccessInformationOperationCompleted);
            }
            this.InvokeAsync("GetAccessInformation", new object[] {
                        sessionId,
                        username,
                        domain}, this.GetAccessInformationOperationCompleted, userState);
        }
        
        private void OnGetAccessInformationOperationCompleted(object arg) {
            // With no subscriber the result, including any error, is dropped without notice.
            if ((this.GetAccessInformationCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Results, Error, Cancelled and UserState are copied from the framework's
                // arguments. Reading Result on the new args when Error is set will throw.
                this.GetAccessInformationCompleted(this, new GetAccessInformationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Same wrapped, literal binding as GetAccessInformation; the action URI ends in /Logout.
        /// </summary>
        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://obrotro.com/SecureAccessManager/AuthenticationService/V3.0/Logout", RequestNamespace="http://obrotro.com/SecureAccessManager/AuthenticationService/V3.0", ResponseNamespace="http://obrotro.com/SecureAccessManager/AuthenticationService/V3.0", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public LogoutResult Logout(string sessionId, string username, string domain) {
            // The parameters are positional, in the same order as the method signature.
            object[] results = this.Invoke("Logout", new object[] {
                        sessionId,
                        username,
                        domain});
            // Element 0 holds the LogoutResult. A SOAP fault is thrown by Invoke before this cast.
            return ((LogoutResult)(results[0]));
        }
        
        public System.IAsyncResult BeginLogout(string sessionId, string username, string domain, System.AsyncCallback callback, object asyncState) {
            // The IAsyncResult returned here must be handed to EndLogout.
            return this.BeginInvoke("Logout", new object[] {
                        sessionId,
                        username,
                        domain}, callback, asyncState);
        }
        
        public LogoutResult EndLogout(System.IAsyncResult asyncResult) {
            // Errors from the remote call are rethrown here.
            object[] results = this.EndInvoke(asyncResult);
            return ((LogoutResult)(results[0]));
        }
        
        public void LogoutAsync(string sessionId, string username, string domain) {
            this.LogoutAsync(sessionId, username, domain, null);
        }
        
        public void LogoutAsync(string sessionId, string username, string domain, object userState) {
            // The callback is created lazily once and shared by later LogoutAsync calls.
            if ((this.LogoutOperationCompleted == null)) {
                this.LogoutOperationCompleted = new System.Threading.SendOrPostCallback(this.OnLogoutOperationCompleted);
            }
            this.InvokeAsync("Logout", new object[] {
                        sessionId,
                        username,
                        domain}, this.LogoutOperationCompleted, userState);
        }
        
        private void OnLogoutOperationCompleted(object arg) {
            // Without a LogoutCompleted subscriber, the outcome of an asynchronous logout is
            // discarded.
            if ((this.LogoutCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.LogoutCompleted(this, new LogoutCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// This hides the base method but only forwards to it. userState identifies which pending
        /// *Async call to cancel, so it must be the same object passed to that call.
        /// </summary>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
    
    /// <summary>
    /// Abstract base for both replies. The XmlInclude attributes let the serializer recognise
    /// LogoutResult and GetAccessInformationResult where a Result is expected.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Xml.Serialization.XmlIncludeAttribute(typeof(LogoutResult))]
    [global::System.Xml.Serialization.XmlIncludeAttribute(typeof(GetAccessInformationResult))]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://obrotro.com/SecureAccessManager/AuthenticationService/V3.0")]
    public abstract class Result {
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://obrotro.com/SecureAccessManager/AuthenticationService/V3.0")]
    public class GetAccessInformationResult : Result {
        
        /// <summary>
        /// If the element is missing from the reply, the value stays 0 after deserialisation.
        /// </summary>
        private int statusCodeField;
        
        private string statusStringField;
        
        private string clientAddressField;
        
        private string farmNameField;
        
        private string farmIdField;
        
        private string mpsAccessModeField;
        
        private string mpsClientNameField;
        
        /// <summary>
        /// This stays null when the reply has no conditions element, so callers must handle null as
        /// well as an empty array.
        /// </summary>
        private string[] smartAccessConditionsField;
        
        public int StatusCode {
            get {
                return this.statusCodeField;
            }
            set {
                this.statusCodeField = value;
            }
        }
        
        public string StatusString {
            get {
                return this.statusStringField;
            }
            set {
                this.statusStringField = value;
            }
        }
        
        public string ClientAddress {
            get {
                return this.clientAddressField;
            }
            set {
                this.clientAddressField = value;
            }
        }
        
        public string FarmName {
            get {
                return this.farmNameField;
            }
            set {
                this.farmNameField = value;
            }
        }
        
        public string FarmId {
            get {
                return this.farmIdField;
            }
            set {
                this.farmIdField = value;
            }
        }
        
        public string MpsAccessMode {
            get {
                return this.mpsAccessModeField;
            }
            set {
                this.mpsAccessModeField = value;
            }
        }
        
        public string MpsClientName {
            get {
                return this.mpsClientNameField;
            }
            set {
                this.mpsClientNameField = value;
            }
        }
        
        public string[] SmartAccessConditions {
            get {
                return this.smartAccessConditionsField;
            }
            set {
                this.smartAccessConditionsField = value;
            }
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://obrotro.com/SecureAccessManager/AuthenticationService/V3.0")]
    public class LogoutResult : Result {
        
        /// <summary>
        /// As in GetAccessInformationResult, a missing status element leaves this at 0 and a
        /// missing string leaves null.
        /// </summary>
        private int statusCodeField;
        
        private string statusStringField;
        
        public int StatusCode {
            get {
                return this.statusCodeField;
            }
            set {
                this.statusCodeField = value;
            }
        }
        
        public string StatusString {
            get {
                return this.statusStringField;
            }
            set {
                this.statusStringField = value;
            }
        }
    }
    
    /// <summary>
    /// Signature for GetAccessInformationCompleted handlers raised from
    /// OnGetAccessInformationOperationCompleted.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    public delegate void GetAccessInformationCompletedEventHandler(object sender, GetAccessInformationCompletedEventArgs e);
    
    /// <summary>
    /// Signature for LogoutCompleted handlers raised from OnLogoutOperationCompleted.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    public delegate void LogoutCompletedEventHandler(object sender, LogoutCompletedEventArgs e);
}
