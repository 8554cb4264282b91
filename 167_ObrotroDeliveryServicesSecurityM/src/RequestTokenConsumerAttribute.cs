/*
 * Action filter that gives a controller implementing IRequestTokenConsumer a RequestToken. The
 * token is either parsed from a posted request-token message or, when UseSession is set, recovered
 * from session state under SessionKey. A posted token is accepted only if the controller's
 * TokenIssuingService lists its ServiceId among its relying parties. It is then stored on the
 * controller and, with UseSession, saved to session so that a later request without a body can
 * find it. Failures set a 400 or 500 result, which keeps the action from running.
 */
using System;
using System.Net;
using System.Web.Mvc;

using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.Security.Messages.Attributes.Helpers;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;

namespace Obrotro.DeliveryServices.Security.Messages.Attributes
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    public class RequestTokenConsumerAttribute : ActionFilterAttribute
    {
        /// <summary>
        /// RequestTokenFromTokenAttribute's constructor uses this key too, so both filters read and
        /// write the same session slot unless one of them is given another key.
        /// </summary>
        public static readonly string DefaultSessionKey = "ObneZo:RequestToken";

        private static readonly char[] ContentTypeSplitChar = new char[] { ';' };

        private string sessionKey;

        public RequestTokenConsumerAttribute()
        {
            SessionKey = DefaultSessionKey;
        }

        public string SessionKey
        {
            get
            {
                return sessionKey;
            }

            set
            {
                // Null and empty keys are rejected, so SessionKey is never empty after
                // construction, and Equals and GetHashCode can use it without null checks.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("value");
                }

                sessionKey = value;
            }
        }

        /// <summary>
        /// This is false by default. The session is then neither read nor written, and a request
        /// without the token content type gets 400.
        /// </summary>
        public bool UseSession { get; set; }

        // handle the case where we're completing the authentication with the Token Service
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var requestTokenConsumer = filterContext.Controller as IRequestTokenConsumer;
            if (requestTokenConsumer == null)
            {
                MessageAttributeTracer.Tracer.WriteError("[RequestTokenConsumerAttribute] Misconfigured controller");
                MessageAttributeLogger.ControllerWrongType(filterContext.Controller, typeof(IRequestTokenConsumer));
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.InternalServerError);
            }
            else
            {
                var httpRequestBase = filterContext.HttpContext.Request;

                // allows the content type to have additional parameters but the first part must be the request token content type
                string contentType = string.IsNullOrEmpty(httpRequestBase.ContentType) ? string.Empty : httpRequestBase.ContentType.Split(ContentTypeSplitChar)[0];
                // Only the part before the first ';' is compared, so
                // "application/vnd.obrotro.requesttoken+xml; charset=utf-8" is accepted.
                if ("application/vnd.obrotro.requesttoken+xml".Equals(contentType, StringComparison.Ordinal))
                {
                    MessageAttributeTracer.Tracer.WriteInformation("RequestTokenConsumer: reading request token from post");
                    try
                    {
                        // Parsing and verifying happen together, so either kind of failure leaves
                        // RequestToken unset; only RequestTokenException is mapped to 400 here.
                        VerifyAndSetRequestToken(filterContext, RequestToken.Read(httpRequestBase.InputStream), requestTokenConsumer);
                    }
                    catch (Exceptions.RequestTokenException exception)
                    {
                        MessageAttributeTracer.Tracer.WriteWarning("RequestTokenConsumer: unable to read request token from post\n" + exception.StackTrace);
                        filterContext.Result = new HttpStatusActionResult(HttpStatusCode.BadRequest);
                    }
                }
                else if (this.UseSession && filterContext.HttpContext.Session != null)
                {
                    // try to retrieve the RequestToken from session
                    var requestToken = filterContext.HttpContext.Session[this.SessionKey] as RequestToken;
                    // This branch is reached only when the body is not a request-token message.
                    // The session entry is used as it stands, without repeating the relying-party
                    // check, and a missing or differently typed entry gives 400.
                    if (requestToken == null)
                    {
                        MessageAttributeTracer.Tracer.WriteWarning(
                            string.Format("RequestTokenConsumer: no request token in session: {0} ", filterContext.HttpContext.Session.SessionID));
                        filterContext.Result = new HttpStatusActionResult(HttpStatusCode.BadRequest);
                    }
                    else
                    {
                        requestTokenConsumer.RequestToken = requestToken;
                    }
                }
                else
                {
                    MessageAttributeTracer.Tracer.WriteWarning(string.Format("RequestTokenConsumer: Bad content type: {0}", contentType));
                    filterContext.Result = new HttpStatusActionResult(HttpStatusCode.BadRequest);
                }
            }

            base.OnActionExecuting(filterContext);
        }

        /// <summary>
        /// The checks run in order. A missing issuing service is a setup error (500), and an
        /// unlisted ServiceId is a client error (400). Only after both pass is the token assigned
        /// and, with UseSession, stored. Example: with relying-party keys "a" and "b", a token
        /// whose ServiceId is "c" gives 400 and nothing is stored.
        /// </summary>
        private void VerifyAndSetRequestToken(ActionExecutingContext filterContext, RequestToken requestToken, IRequestTokenConsumer requestTokenConsumer)
        {
            if (requestTokenConsumer.TokenIssuingService == null)
            {
                MessageAttributeTracer.Tracer.WriteError("RequestTokenConsumer: no Token Issuing service found");
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.InternalServerError);
                return;
            }

            // A null RelyingParties map is treated the same as a map without the key.
            if (requestTokenConsumer.TokenIssuingService.RelyingParties == null ||
                !requestTokenConsumer.TokenIssuingService.RelyingParties.ContainsKey(requestToken.ServiceId))
            {
                MessageAttributeTracer.Tracer.WriteWarning(
                    string.Format("RequestTokenConsumer: RequestToken is for unknown service: {0} return Bad Request", requestToken.ServiceId));
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.BadRequest);
                return;
            }

            requestTokenConsumer.RequestToken = requestToken;

            if (this.UseSession && filterContext.HttpContext.Session != null)
            {
                // the request token is placed in session so that it can be retrieved when the authentication response is received
                // the request token cannot be passed in a query string as the asserting party might redirect to an external website (e.g. login) and the external redirect
                // would then see the token stored as a referrer (leakage)
                filterContext.HttpContext.Session[this.SessionKey] = requestToken;
            }
        }
        
        /// <summary>
        /// Equality is by SessionKey (ordinal, so case-sensitive), UseSession and Order; any object
        /// that is not a RequestTokenConsumerAttribute, including null, is unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var requestTokenConsumerAttribute = obj as RequestTokenConsumerAttribute;
            if (requestTokenConsumerAttribute == null) 
            {
                return false;
            }

            if (!this.SessionKey.Equals(requestTokenConsumerAttribute.SessionKey, StringComparison.Ordinal))
            {
                return false;
            }

            if (this.UseSession != requestTokenConsumerAttribute.UseSession) 
            {
                return false;
            }

            if (this.Order != requestTokenConsumerAttribute.Order) 
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            // Hashes the same three values that Equals compares, so equal attributes hash alike;
            // Order and UseSession are hashed through their string forms, e.g. Order 1 as "1".
            return (Order.ToString().GetHashCode()) ^ (SessionKey.GetHashCode()) ^ (UseSession.ToString().GetHashCode());
        }
    }
}
