using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Security.Permissions;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Controllers.Attributes;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Views;
using Obrotro.DeliveryServices.Localisation.Interfaces;
using Obrotro.DeliveryServices.Mvc;
using Obrotro.DeliveryServices.Mvc.Controllers;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
using Obrotro.DeliveryServices.Mvc.Route;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Controllers
{
    /// <summary>
    /// Request validation is off for the whole controller, so posted form values reach actions
    /// unvalidated.
    /// </summary>
    [ValidateInput(false)]
    public abstract class FormsControllerBase : BaseMvcController, ILocaliserConsumer
    {
        #region Constants

        public const string WWWFormMimeType = "application/x-www-form-urlencoded";
        private const string ResolverHintFormat = "{0}.{1}";
        #endregion

        #region Backing attributes
        private readonly List<FormsMessage> ErrorMessageKeys = new List<FormsMessage>();
        private readonly List<FormsMessage> InfoMessageKeys = new List<FormsMessage>();
        private readonly List<FormsMessage> WarningMessageKeys = new List<FormsMessage>();
        private string userAgentId;
        private string[] userAgentKeywords;

        private string contentType;
        private string clientResult;
        private string clientStatus;

        private IRouteResolver relativeRouteResolver;
        private IRouteResolver absoluteRouteResolver;

        #endregion

        #region Constructor
        /// <summary>
        /// These defaults give every request a non-empty starting state, which the property setters
        /// keep non-empty from then on.
        /// </summary>
        protected FormsControllerBase()
        {
            ContentType  = "application/vnd.obrotro.authenticateresponse-1+xml";
            ClientResult = "more-info";
            ClientStatus = "success";
        }
        #endregion

        #region Attributes

        /// <summary>
        /// Attribute containing the localised strings.
        /// </summary>
        public ILocaliser Localiser { get; set; }

        /// <summary>
        /// Gets and sets the content type to be used in the response.
        /// </summary>
        /// <value>
        /// The content type.
        /// </value>
        public string ContentType
        {
            get
            {
                return contentType;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentOutOfRangeException("value");
                }

                contentType = value;
            }
        }

        /// <summary>
        /// Gets and sets the result of the current authentication action/
        /// </summary>
        /// <value>
        /// The current authentication state. The special values "cancelled" and "fail" indicate that authentication
        /// could not be completed, either due to the user cancelling or an internal failure.
        /// </value>
        public string ClientResult
        {
            get
            {
                return clientResult;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentOutOfRangeException("value");
                }

                clientResult = value;
            }
        }

        /// <summary>
        /// Gets and sets the client's status after running the authentication action.
        /// </summary>
        /// <value>
        /// The most recent client status code, the special status code "error-internal-failure" indicates that an internal error occurred.
        /// </value>
        public string ClientStatus
        {
            get
            {
                return clientStatus;
            } 
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentOutOfRangeException("value");
                }
                
                clientStatus = value;
            }
        }

        /// <summary>
        /// Gets and sets the log message of the most specific context of the current error.
        /// </summary>
        /// <value>
        /// The client's log message.
        /// </value>
        public string ClientLogMessage { get; set; }

        /// <summary>
        /// Gets the name of this type, excluding "Controller" from the end.
        /// </summary>
        public string ControllerName
        {
            get
            {
                string name = GetType().Name;
                // Assumes the type name ends in "Controller". For example, LoginController gives
                // "Login"; a shorter name throws ArgumentOutOfRangeException.
                return name.Substring(0, name.Length - "Controller".Length);
            }
        }

        /// <summary>
        /// Parsed lazily on first use; an empty string means there is no user agent or it has no
        /// parenthesised part.
        /// </summary>
        public string UserAgentId
        {
            get
            {
                if (userAgentId == null)
                {
                    ParseUserAgentString();    
                }
                return userAgentId;
            }
        }

        /// <summary>
        /// Parsed lazily; an empty array means there is no user agent or no keyword list.
        /// </summary>
        public string[] UserAgentKeywords
        {
            get
            {
                if (userAgentKeywords == null)
                {
                    ParseUserAgentString();
                }
                return userAgentKeywords;
            }
        }

        public string UserAgentPlatform
        {
            // The first keyword is taken as the platform. For "Mozilla/5.0 (Windows NT 6.1;
            // WOW64)" this is "Windows NT 6.1".
            get { return UserAgentKeywords.Length > 0 ? userAgentKeywords[0] : string.Empty; }
        }

        #endregion

        #region Routing

        protected IRouteResolver RelativeRouteResolver
        {
            // Created once per controller instance from the current request context.
            get { return relativeRouteResolver ?? (relativeRouteResolver = new MvcRelativeRouteResolver(ControllerContext.RequestContext)); }
        }

        protected IRouteResolver AbsoluteRouteResolver
        {
            get { return absoluteRouteResolver ?? (absoluteRouteResolver = new MvcAbsoluteRouteResolver(ControllerContext.RequestContext)); }
        }

        public string ResolveActionRelativeUrl(string action)
        {
            string controller = ControllerName;
            var routeInformation = new RouteValueDictionary { { "action", action }, { "controller", controller } };
            // The hint is "Controller.action", for example "Login.Start".
            return RelativeRouteResolver.ResolveRoute(routeInformation, String.Format(ResolverHintFormat, controller, action));
        }

        public string ResolveActionAbsoluteUrl(string action)
        {
            string controller = ControllerName;
            var routeInformation = new RouteValueDictionary { { "action", action }, { "controller", controller } };
            return AbsoluteRouteResolver.ResolveRoute(routeInformation, String.Format(ResolverHintFormat, controller, action));
        }

        #endregion

        #region Web Helpers

        /// <param name="fieldId">Id of the field to check for.</param>
        /// <returns><see cref="String"/> form field for the corresponding <paramref name="fieldId"/> or <c>null</c> if the form field was not present.</returns>
        protected string GetFormField(string fieldId)
        {
            if (IsFormFieldPresent(fieldId))
            {
                return HttpContext.Request.Form[fieldId];
            }

            return null;
        }

        /// <param name="fieldId">Id of the field (i.e. the key in the request data).</param>
        /// <returns>
        ///    A value indicating whether the form field of the id <paramref name="fieldId"/> is present in the request.
        /// </returns>    
        protected bool IsFormFieldPresent(string fieldId)
        {
            NameValueCollection form = HttpContext.Request.Form;
            var isPresent = (form[fieldId] != null);
            return isPresent;
        }

        #endregion

        #region View Methods

        /// <summary>
        /// Returns the 'Cancelled' view with the <see cref="ClientResult"/> set to 'cancelled'.
        /// </summary>
        public ViewResult CancelledView()
        {
            // ClientStatus is reset so that a cancellation is not reported as an error.
            ClientStatus = "success";
            ClientResult = "cancelled";
            return ClearAndReturnView(FormsViewConstants.CancelledViewName);
        }

        /// <summary>
        /// Stores the log message and invokes <see cref="FailureView()"/>.
        /// </summary>
        /// <param name="logMessage">The log message.</param>
        public ActionResult FailureView(string logMessage)
        {
            // A logged failure reports status "success", with the detail carried in
            // ClientLogMessage.
            ClientStatus = "success";
            ClientLogMessage = logMessage;
            return FailureView();
        }

        /// <summary>
        /// Returns the 'Failure' view with the <see cref="ClientResult"/> set to 'fail'.
        /// </summary>
        public ViewResult FailureView()
        {
            // ClientStatus is left as set, so callers set it first (for example
            // "error-bad-request").
            ClientResult = "fail";
            return ClearAndReturnView(FormsViewConstants.FailureViewName);
        }

        private ViewResult ClearAndReturnView(string viewName)
        {
            if (string.IsNullOrEmpty(viewName))
            {
                throw new ArgumentOutOfRangeException("viewName");
            }

            // Discards anything already written, including headers, so that only the failure or
            // cancel view reaches the client.
            Response.ClearContent();
            Response.ClearHeaders();
            ClearErrorMessages();
            ClearInfoMessages();
            ClearWarningMessages();
            // Clear then Abandon ends the sign-in sequence, so later steps fail
            // VerifySessionAttribute.
            Session.Clear();
            Session.Abandon();
            return View(viewName);
        }

        protected override ViewResult View(string shortViewName, string masterName, object model)
        {
            // Every view from this controller is sent with caching disabled.
            DisableClientCaching(Response);
            // The literal keys must equal the FormsViewConstants message keys that FormsViewBase
            // reads.
            ViewData["ErrorMessages"] = ErrorMessageKeys.ToArray();
            ViewData["InfoMessages"] = InfoMessageKeys.ToArray();
            ViewData["WarningMessages"] = WarningMessageKeys.ToArray();
            ViewData[FormsViewConstants.ContentType] = ContentType;
            ViewData[FormsViewConstants.Localiser] = Localiser;
            ViewData[FormsViewConstants.ClientResult] = ClientResult;
            ViewData[FormsViewConstants.ClientStatus] = ClientStatus;
            ViewData[FormsViewConstants.ClientLogMessage] = ClientLogMessage;
            // Reading UserAgentPlatform here triggers user agent parsing if it has not run yet.
            ViewData[FormsViewConstants.PlatformKey] = UserAgentPlatform;
            
            return base.View(shortViewName, masterName, model);
        }

        #endregion

        #region Client Caching

        protected void DisableClientCaching(HttpResponseBase response)
        {
            // IE9b: http://stackoverflow.com/questions/10159353/why-cant-ie9-display-ssl-web-pages-that-are-not-cached
            // Otherwise see: http://stackoverflow.com/q/310560

            // Firefox et al, this header should be sufficient:
            response.AppendHeader("Cache-Control",
                                  "no-cache; private; no-store; must-revalidate; max-stale=0; post-check=0; pre-check=0; max-age=0");
            // HTTP/1.0:
            response.AppendHeader("Pragma", "no-cache");
            // An expiry date in the past makes HTTP/1.0 caches treat the response as stale.
            response.AppendHeader("Expires", "Mon, 26 Jul 1997 05:00:00 GMT");
        }

        #endregion

        #region Errors and Messages

        /// <summary>
        /// The list of error messages to be shown to the user as a result of this controller's execution.
        /// </summary>
        public IList<FormsMessage> ErrorMessages
        {
            get
            {
                // Read-only wrappers over the live lists, so they show later additions but cannot
                // add to them.
                return ErrorMessageKeys.AsReadOnly();
            }
        }

        /// <summary>
        /// The list of warning messages to be shown to the user as a result of this controller's execution.
        /// </summary>
        public IList<FormsMessage> WarningMessages
        {
            get
            {
                return WarningMessageKeys.AsReadOnly();
            }
        }

        /// <summary>
        /// The list of info messages to be shown to the user as a result of this controller's execution.
        /// </summary>
        public IList<FormsMessage> InfoMessages
        {
            get
            {
                return InfoMessageKeys.AsReadOnly();
            }
        }

        /// <summary>
        /// Clears <see cref="ErrorMessages"/>.
        /// </summary>
        protected void ClearErrorMessages()
        {
            ErrorMessageKeys.Clear();
        }

        /// <summary>
        /// Clears <see cref="InfoMessages"/>.
        /// </summary>
        protected void ClearInfoMessages()
        {
            InfoMessageKeys.Clear();
        }

        /// <summary>
        /// Clears <see cref="WarningMessages"/>.
        /// </summary>
        protected void ClearWarningMessages()
        {
            WarningMessageKeys.Clear();
        }

        /// <summary>
        /// Add an error message.
        /// </summary>
        /// <param name="key">Message key.</param>
        /// <param name="fieldIds">Array of fields with this error. Null unless field specified.</param>
        protected void AddErrorMessage(string key, params string[] fieldIds)
        {
            AddMessage(key, fieldIds, ErrorMessageKeys, "error");
        }

        /// <summary>
        /// Add an information message.
        /// </summary>
        /// <param name="key">Message key.</param>
        /// <param name="fieldIds">Array of fields with this error. Null unless field specified.</param>
        protected void AddInfoMessage(string key, string[] fieldIds)
        {
            AddMessage(key, fieldIds, InfoMessageKeys, "information");
        }

        /// <summary>
        /// Add a warning message.
        /// </summary>
        /// <param name="key">Message key.</param>
        /// <param name="fieldIds">Array of fields with this error. Null unless field specified.</param>
        protected void AddWarningMessage(string key, string[] fieldIds)
        {
            AddMessage(key, fieldIds, WarningMessageKeys, "warning");
        }

        private static void AddMessage(string key, string[] fieldIds, ICollection<FormsMessage> messages, string type)
        {
            // Null or empty keys are silently dropped.
            if (!string.IsNullOrEmpty(key))
            {
                messages.Add(new FormsMessage { Key = key, Ids = fieldIds, Type = type});
            }
        }
        #endregion

        #region User Agent Sniffing

        protected void ParseUserAgentString()
        {
            // A missing request or user agent gives empty values, so the lazy properties are never
            // null afterwards.
            if ((Request == null) || string.IsNullOrEmpty(Request.UserAgent))
            {
                userAgentId = string.Empty;
                userAgentKeywords = new string[0];
                return;
            }

            string userAgent = Request.UserAgent.Trim();
            var parts = userAgent.Split(new[] { '(' }, 2);
            // Keywords are taken only when the string ends with ")". For example "A/1 (x; y)"
            // gives the id "A/1" and the keywords ["x", "y"].
            if ((parts.Length == 2) && userAgent.EndsWith(")"))
            {
                userAgentId = parts[0].TrimEnd();
                // Removes the closing parenthesis, splits on ";", trims each part and drops empty
                // parts.
                userAgentKeywords = parts[1].Substring(0, parts[1].Length - 1).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(part => part.Trim()).Where(part => part.Length > 0).ToArray();
            }
            else
            {
                userAgentId = userAgent;
                userAgentKeywords = new string[0];
            }
        }
        #endregion
    }
}
