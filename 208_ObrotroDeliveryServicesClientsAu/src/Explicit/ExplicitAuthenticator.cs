/*
 * Drives a multi-step, forms-based logon against a delivery services endpoint until it yields a
 * token. Initialise must run first, or Authenticate throws. A Login action starts a fresh session
 * by sending a token request to the logon URL. Later actions post form fields to the postback URL
 * that the previous response supplied, and all of them share one cookie container. Each response
 * is classified as a token, a forms step or unexpected content; ProcessFormResponseState maps
 * forms steps to an ExplicitState. The stored State and LastResponseReceivedUTC then decide
 * whether a bad-request failure triggers one automatic re-login. Change-password support fetches a
 * credentials form, or parses a challenge and requests a token for it.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Xml;
using System.Collections.Generic;

using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Messages.Extensions;
using Obrotro.DeliveryServicesClients.Authentication.ProtocolEnumerator;
using Obrotro.DeliveryServicesClients.Utilities;
using Obrotro.DeliveryServices.Security.Messages.Exceptions;
using Obrotro.DeliveryServicesClients.Authentication.Exceptions;

namespace Obrotro.DeliveryServicesClients.Authentication.Explicit
{
    public class ExplicitAuthenticator : IExplicitAuthenticator
    {
        /// <summary>
        /// Receives error traces for unexpected responses and for any exception raised during
        /// Authenticate.
        /// </summary>
        private static readonly TraceSource AuthTraceSource = new TraceSource("Obrotro.Web.DeliveryServicesProxy.Resources");

        /// <summary>
        /// Starting at UnInitialised means that a bad request on a non-login action before any
        /// login triggers the automatic re-login in Authenticate.
        /// </summary>
        public  ExplicitAuthenticator()
        {
            LastResponseReceivedUTC = DateTime.MinValue;
            State = ExplicitState.UnInitialised;
        }
        #region private members
        /// <summary>
        /// Shared by Authenticate, GetChangeCredentialsForm and GetTokenForChangePassword to keep
        /// the server session across steps. ResetCookieContainer replaces it with a new instance
        /// rather than clearing it.
        /// </summary>
        CookieContainer AuthCookies = new CookieContainer();
        /// <summary>
        /// Initialised is cleared first, so a call that throws leaves the instance unusable until a
        /// successful call. protocolName and languagesHeader are not checked and may be null. Empty
        /// strings throw ArgumentOutOfRangeException, as null does.
        /// </summary>
        public void Initialise(string protocolName,  string explicitURL, string tokenServiceId, string tokenServiceUrl, TimeSpan tokenLifetime, string languagesHeader)
        {
            Initialised = false;
            LastResponseReceivedUTC = DateTime.MinValue;
            State = ExplicitState.UnInitialised;
            if (String.IsNullOrEmpty(explicitURL))
            {
                throw new ArgumentOutOfRangeException("explicitURL");
            }
            if (String.IsNullOrEmpty(tokenServiceId))
            {
                throw new ArgumentOutOfRangeException("tokenServiceId");
            }
            if (String.IsNullOrEmpty(tokenServiceUrl))
            {
                throw new ArgumentOutOfRangeException("tokenServiceUrl");
            }
            if (tokenLifetime <= TimeSpan.Zero)
            {
                throw new ArgumentOutOfRangeException("tokenLifetime");
            }
            ExplicitLogonUrl = explicitURL;
            // Until a forms response supplies a postback URL, non-login actions post to the token
            // service URL.
            CurrentFormsURL = tokenServiceUrl;
            TokenServiceId = tokenServiceId;
            TokenServiceUrl = tokenServiceUrl;
            LifeTime = tokenLifetime;
            LanguagesHeader = languagesHeader;

            ProtocolName = protocolName;

            Initialised = true;
        }

        /// <summary>
        /// Sends an Explicit Authentication request and returns the current state of the form
        /// </summary>
        /// <param name="type">Login or Forms Response</param>
        public LoginRet Authenticate(ActionType type, IDictionary<string, string> postParams)
        {
            if (!Initialised)
            {
                ExplicitClientNotInitializedException ex = new ExplicitClientNotInitializedException();
                ex.Data["Authenticate"] = type;
                throw ex;
            }
            // Stays as this marker only if neither branch assigns a URL; it appears in the error
            // trace and in the exception's Data.
            string requestUrl = "## Not Set ##";
            try
            {
                HttpWebResponse response;
                LoginRet fcr = new LoginRet();

                if (type == ActionType.Login)
                {
                    requestUrl = ExplicitLogonUrl;
                    // Login discards cookies, state and timing so that the logon starts a new
                    // server session.
                    ResetCookieContainer();
                    LastResponseReceivedUTC = DateTime.MinValue;
                    State = ExplicitState.UnInitialised;
                    string[] acceptContentTypes = new[]
                        {
                            "application/vnd.obrotro.requesttokenresponse+xml", 
                            "text/xml",
                            "application/vnd.obrotro.authenticateresponse-1+xml"
                        };
                    // Sent with no token and no extra headers. The cookie container collects
                    // session cookies for the form steps that follow.
                    response = TokenRequestClient.SendTokenRequest(ExplicitLogonUrl,
                                                                   new RequestToken()
                                                                       {
                                                                           ServiceId = TokenServiceId,
                                                                           ServiceUrl = TokenServiceUrl,
                                                                           RequestedLifetime =
                                                                               LifeTime.ToString(),
                                                                           RequestTokenTemplate = ""
                                                                       },
                                                                   null, LanguagesHeader,
                                                                   AuthCookies,
                                                                   acceptContentTypes,
                                                                   null);
                }
                else
                {
                    // CancelActionFormsURL is set only after an update-credentials response gave a
                    // cancel postback. Before that it is null, so a cancel action has no target.
                    requestUrl = type == ActionType.CancelChangePassword ? CancelActionFormsURL : CurrentFormsURL;
                    response = AuthenticationHttpHelper.SendAuthenticationRequest(requestUrl, postParams, LanguagesHeader, AuthCookies);
                }

                // An ordinal prefix match accepts the token mime type even when parameters such as
                // a charset follow it.
                if (response.ContentType.StartsWith("application/vnd.obrotro.requesttokenresponse+xml",
                                                    StringComparison.Ordinal))
                {
                    fcr.State = ExplicitState.TokenReceived;
                    fcr.TokenResponse = ProcessRequestToken(response);
                    // we got our token so destroy the cookie container
                    ResetCookieContainer();
                    LastResponseReceivedUTC = DateTime.UtcNow;
                    State = fcr.State;
                    return fcr;
                }
                else if (FormsParser.IsFormsProtocolResponse(response))
                {
                    string postbackUrl;
                    string cancelPostbackUrl;
                    XmlDocument xmlResponse;
                    bool badRequest;
                    // The out values start as null or false, so a Failed state leaves the form,
                    // both postback URLs and the XML empty unless a retry replaces the whole
                    // result.
                    fcr.State = ProcessFormResponseState(type, response,
                                                         out postbackUrl,
                                                         out cancelPostbackUrl,
                                                         out xmlResponse,
                                                         out badRequest);

                    if (fcr.State == ExplicitState.Failed)
                    {
                        if (badRequest)
                        {
                            // If we only ever got bad request, its possible that the delivery services restarted and lost all our
                            // session stuff. So just to be safe, if the state is still uninitialised ... OR the last time we hit ExplicitLogonUrl was more than a minute
                            // ago we restart the request (because its possible that the server has resync'ed in the mean time and we can open up a connection there again.
                            // A Login is itself that restart, so its bad request fails normally.
                            if (type != ActionType.Login && (State == ExplicitState.UnInitialised || (State == ExplicitState.Authenticate && LastResponseReceivedUTC + TimeSpan.FromSeconds(60) < DateTime.UtcNow)))
                            {
                                // first try to reset things to the default state
                                LoginRet reset = Authenticate(ActionType.Login, null);
                                // if that failed, fail normally.
                                if (reset.State != ExplicitState.Authenticate)
                                {
                                    // State and LastResponseReceivedUTC are left as the failed
                                    // re-login set them.
                                    fcr.State = ExplicitState.Error;
                                    return fcr;
                                }
                                // if it worked try everything again.
                                return Authenticate(type, postParams);
                            }
                        }
                    }
                    else if (fcr.State == ExplicitState.ActionCancelled)
                    {
                        // A cancelled change-password ends the session, so the next step needs a
                        // fresh Login.
                        ResetCookieContainer();
                    }

                    fcr.FormsResponse = xmlResponse;
                    fcr.FormsResponseType = response.ContentType;

                    if (!String.IsNullOrEmpty(postbackUrl))
                    {
                        // The postback URL is kept for the next non-login call, and the caller
                        // receives it as an absolute URL.
                        CurrentFormsURL = GetFullUrl(ExplicitLogonUrl, postbackUrl);
                        fcr.PostBackUrl = CurrentFormsURL;
                    }

                    if (!String.IsNullOrEmpty(cancelPostbackUrl))
                    {
                        CancelActionFormsURL = GetFullUrl(ExplicitLogonUrl, cancelPostbackUrl);
                        fcr.CancelPostBackUrl = CancelActionFormsURL;
                    }
                    LastResponseReceivedUTC = DateTime.UtcNow;
                    State = fcr.State;
                    return fcr;
                }
                else
                {
                    // Any content that is neither a token response nor a forms protocol response
                    // is traced and then rejected.
                    AuthTraceSource.TraceEvent(TraceEventType.Error, 0, "Login: unexpected response " + response);
                    throw new UnexpectedResponseContentTypeException(response.ContentType);
                }
            }//end of try
            catch (Exception exception)
            {
                AuthTraceSource.TraceEvent(TraceEventType.Error, 0,
                    "ExplicitAuthenticator.Authenticate encountered the following exception while making a request to \"" + requestUrl + "\": " + exception);
                // Because the original exception is rethrown with its stack intact, an error
                // raised inside the nested re-login or retry passes through both catch blocks. It
                // is traced twice, and the outer call's URL and action type overwrite the inner
                // ones in Data.
                exception.Data["RequestUrl"] = requestUrl;
                exception.Data["ActionType"] = type;
                throw;
            }
        }

        /// <summary>
        /// Challenge is set only when the server answers with a Obrotro challenge; any other error
        /// propagates.
        /// </summary>
        public LoginRet GetChangeCredentialsForm(string serviceUrl, string token, Dictionary<string, string> extraHeaders)
        {
            // The GET is authenticated with the supplied token and sends the shared cookies. On
            // success the form is returned. On failure the result carries only a parsed challenge
            // and the default State, or TryGetChallenge rethrows.
            var returnVal = new LoginRet() { Challenge = null };
            try
            {
                // Dictionary already implements this interface, so the cast always succeeds, and a
                // null argument stays null.
                var extraHeadersEnumeration = extraHeaders as IEnumerable<KeyValuePair<string, string>>;
                var response = HttpHelpers.ReceiveResponse(serviceUrl, token, new HttpRequestParameters() { Method = "GET",
                    ExtraHeaders = extraHeadersEnumeration }, null, AuthCookies);
                return ProcessChangePasswordFormResponse(response.Response);
            }
            catch (Exception ex)
            {
                returnVal.Challenge =  TryGetChallenge(ex, serviceUrl);
            }
            return returnVal;
        }

        /// <summary>
        /// Asks the token service set by Initialise for a token scoped to the challenge's realm and
        /// service root hint, authenticating with primaryToken and the shared cookies. For example,
        /// 30 minutes is sent as "00:30:00". The minute count is not checked.
        /// </summary>
        public RequestTokenResponse GetTokenForChangePassword(ObneZoChallenge challenge, string languagesHeader, int tokenLifetimeInMinutes, string primaryToken)
        {
            string[] acceptContentTypes = new[]{"application/vnd.obrotro.requesttokenresponse+xml", "text/xml","application/vnd.obrotro.authenticateresponse-1+xml"};
            TimeSpan requestedLifeTime = TimeSpan.FromMinutes(tokenLifetimeInMinutes);

            HttpWebResponse responseFromFormsTokenRequest = TokenRequestClient.SendTokenRequest(
                this.TokenServiceUrl,
                new RequestToken()
                {
                    ServiceId = challenge.Realm,
                    ServiceUrl = challenge.ServiceRootHint,
                    RequestedLifetime = requestedLifeTime.ToString(),
                    RequestTokenTemplate = ""
                },
                primaryToken, languagesHeader, AuthCookies, acceptContentTypes, null);

            return TokenRequestClient.ParseResponseForTokenResponse(responseFromFormsTokenRequest);
        }

        /// <summary>
        /// The service URL must be absolute, or the Uri constructor throws while the challenge is
        /// being parsed.
        /// </summary>
        private ObneZoChallenge TryGetChallenge(Exception ex, string serviceUrl)
        {
            var webException = ex as System.Net.WebException;
            if (webException != null && ObneZoChallenge.IsObneZoChallenge(webException))
            {
                return ObneZoChallenge.Parse(webException, new Uri(serviceUrl));
            }
            throw ex;
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Mirrors the forms branch of Authenticate without the re-login. A bad request that
        /// suggests a lost session becomes Error, and other failures stay Failed. A response that
        /// is not a forms response returns an empty result without updating State or
        /// LastResponseReceivedUTC.
        /// </summary>
        LoginRet ProcessChangePasswordFormResponse(HttpWebResponse response)
        {
            LoginRet fcr = new LoginRet();
            if (FormsParser.IsFormsProtocolResponse(response))
            {
                string postbackUrl;
                string cancelPostbackUrl;
                XmlDocument xmlResponse;
                bool badRequest;
                fcr.State = ProcessFormResponseState(ActionType.GetChangeCredentialForm, response,  out postbackUrl, out cancelPostbackUrl, out xmlResponse, out badRequest);

                if (fcr.State == ExplicitState.Failed)
                {
                    if (badRequest)
                    {
                        // If we only ever got bad request, its possible that the delivery services restarted and lost all our
                        // session stuff. So just to be safe, if the state is still uninitialised ... OR the last time we hit ExplicitLogonUrl was more than a minute
                        // ago we return an error (because its possible that the server has resync'ed in the mean time and we can open up a connection there again.
                        if (State == ExplicitState.UnInitialised || (State == ExplicitState.Authenticate && LastResponseReceivedUTC + TimeSpan.FromSeconds(60) < DateTime.UtcNow))
                        {
                            fcr.State = ExplicitState.Error;
                            return fcr;
                        }
                    }
                }
                else if (fcr.State == ExplicitState.ActionCancelled)
                {
                    ResetCookieContainer();
                }

                fcr.FormsResponse = xmlResponse;
                fcr.FormsResponseType = response.ContentType;

                if (!String.IsNullOrEmpty(postbackUrl))
                {
                    CurrentFormsURL = GetFullUrl(ExplicitLogonUrl, postbackUrl);
                    fcr.PostBackUrl = CurrentFormsURL;
                }

                if (!String.IsNullOrEmpty(cancelPostbackUrl))
                {
                    CancelActionFormsURL = GetFullUrl(ExplicitLogonUrl, cancelPostbackUrl);
                    fcr.CancelPostBackUrl = CancelActionFormsURL;
                }
                LastResponseReceivedUTC = DateTime.UtcNow;
                State = fcr.State;
            }
                return fcr;
        }
        /// <summary>
        /// Keeps only the scheme, host and port of the logon URL, always writing the port even when
        /// it is the default (443 for https), and drops its path and query. The postback is
        /// appended after a slash, with one added when the postback lacks a leading slash.
        /// </summary>
        private static string GetFullUrl(string explicitLogonUrl, string postbackUrl)
        {
            Uri explicitLogonUri = new Uri(explicitLogonUrl);
            string url = explicitLogonUri.Scheme + "://" + explicitLogonUri.Host + ":" + explicitLogonUri.Port;

            if (!postbackUrl.StartsWith("/"))
            {
                url += "/";
            }

            url += postbackUrl;

            return url;
        }

        /// <summary>
        /// Protected, so derived classes can also drop the session cookies.
        /// </summary>
        protected void ResetCookieContainer()
        {
            AuthCookies = new CookieContainer();
        }

        /// <summary>
        /// The order of checks decides the state: failure first, then cancel, then more-info forms
        /// (login, change-password confirm, failure message, otherwise generic), then update
        /// credentials. Anything else throws UnknownFormException with an empty identifier.
        /// </summary>
        private static ExplicitState ProcessFormResponseState(ActionType requestType, HttpWebResponse response,
                                                              out string postbackUrl, out string cancelPostbackUrl, out XmlDocument xmlResponse, out bool badRequest)
        {
            FormsExplicitParser formParser = new FormsExplicitParser(response);

            postbackUrl = null;
            cancelPostbackUrl = null;
            xmlResponse = null;
            badRequest = false;

            if (formParser.IsFailResult)
            {
                // Only this status marks a bad request; every other failure is a plain Failed,
                // which never triggers a retry.
                if ("error-bad-request".Equals(formParser.Status))
                {
                    badRequest = true;
                }
                return ExplicitState.Failed;
            }
            if (formParser.IsCancelledResult && requestType == ActionType.CancelChangePassword)
            {
                XmlNode authResponseNode = formParser.GetNode("/ag:AuthenticateResponse");
                xmlResponse = authResponseNode.OwnerDocument;
                return ExplicitState.ActionCancelled;
            }
            else if (formParser.IsCancelledResult)
            {
                return ExplicitState.UnInitialised;// something Has gone wrong, we should reset to the beginning of the logon process
            }

            if (formParser.IsMoreInfoResult)
            {
                // More-info and update-credentials results are the only ones that set a postback
                // URL for the next step.
                postbackUrl = formParser.PostbackUrl;
                XmlNode authResponseNode = formParser.GetNode("/ag:AuthenticateResponse");
                xmlResponse = authResponseNode.OwnerDocument;
                if (formParser.IsLoginForm)
                {
                    return ExplicitState.Authenticate;
                }
                if (formParser.IsChangePasswordConfirmForm)
                {
                    return ExplicitState.ChangePasswordConfirm;
                }
                if (formParser.IsFailureMessageForm)
                {
                    return ExplicitState.FailureMessage;
                }
                else
                {
                    return ExplicitState.GenericForm;
                }
            }
            if (formParser.IsUpdateCredentialsResult)
            {
                postbackUrl = formParser.PostbackUrl;
                // The cancel postback is copied only when present, so the stored
                // CancelActionFormsURL keeps its earlier value otherwise.
                if (!String.IsNullOrEmpty(formParser.CancelPostbackUrl))
                {
                    cancelPostbackUrl = formParser.CancelPostbackUrl;
                }
                XmlNode authResponseNode = formParser.GetNode("/ag:AuthenticateResponse");
                xmlResponse = authResponseNode.OwnerDocument;
                return ExplicitState.ChangePassword;
            }

            throw new UnknownFormException(String.Empty);
        }
        /// <summary>
        /// Tries the credential-update form first so that update details are kept, then the plain
        /// form, and throws RequestTokenResponseException when neither read succeeds.
        /// </summary>
        private static RequestTokenResponse ProcessRequestToken(HttpWebResponse response)
        {
            //First try to deserialize the response into a response with credential update
            RequestTokenResponse result = RequestTokenResponseFactory<RequestTokenResponseWithCredentialUpdate>.Read(response.GetResponseStream());
            if (result == null)
            {
                //If it fails then we try to read it as a request token response
                result = RequestTokenResponseFactory<RequestTokenResponse>.Read(response.GetResponseStream());
                if (result == null)
                {
                    throw new RequestTokenResponseException();
                }
            }

            return result;
        }
        #endregion
        #region Private Members
        public string ProtocolName { get; set; }
        public TimeSpan LifeTime { get; set; }

        public string ExplicitLogonUrl { get; private set; }
        /// <summary>
        /// Public and settable, so outside code can redirect the next forms post.
        /// </summary>
        public string CurrentFormsURL { get; set; }
        public string CancelActionFormsURL { get; set; }
        public string TokenServiceUrl { get; private set; }
        public string TokenServiceId { get; private set; }
        public string LanguagesHeader { get; private set; }

        public bool Initialised { get; private set; }
        /// <summary>
        /// Together with LastResponseReceivedUTC, this drives the bad-request handling in
        /// Authenticate and ProcessChangePasswordFormResponse.
        /// </summary>
        public ExplicitState State { get; private set; }
        public DateTime LastResponseReceivedUTC { get; private set; }
        #endregion

    }
}
