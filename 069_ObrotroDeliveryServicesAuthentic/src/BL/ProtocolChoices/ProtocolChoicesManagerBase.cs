/*
 * Works out which authentication protocol endpoints a relying party may be offered, and turns them
 * into absolute URLs for one web request. The constructor resolves the issuing token service from
 * configuration. It then calls BuildRelativeChoices once, which fills two maps: relative choices
 * per relying party, and one request filter per enabled protocol. GetProtocolChoices later reads
 * both maps and keeps only the choices whose protocol filter accepts the request. It prefixes each
 * kept location with a base URL built from the host URL and the request's application path. The
 * maps are filled in the constructor and read on each request.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Web;
using Obrotro.DeliveryServices.Authentication.Services.Configuration.ProtocolChoices.Interfaces;
using Obrotro.DeliveryServices.Authentication.Services.Framework.Diagnostics;
using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Interfaces;
using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Policy;
using Obrotro.DeliveryServices.Authentication.Services.Properties;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Web.Route;

namespace Obrotro.DeliveryServices.Authentication.Services.BL.ProtocolChoices
{
    public class ProtocolChoicesManagerBase : IProtocolChoicesManager
    {
        /// <summary>
        /// Key looked up in a protocol's Properties; its value is the name handed to
        /// ServiceLocation to resolve that protocol's request filter.
        /// </summary>
        public const string RequestFilterPropertyName = "requestFilter";
        public static readonly string TokenServiceIdKey = "TokenServiceId";
        /// <summary>
        /// Shared filter instances: the default one goes to protocols that name no filter, the deny
        /// one to protocols whose named filter cannot be resolved.
        /// </summary>
        private static readonly IChoiceRequestFilter DefaultRequestFilter = new AlwaysAllowChoiceRequestFilter();
        private static readonly IChoiceRequestFilter DenyRequestFilter = new AlwaysDenyChoiceRequestFilter();

        /// <summary>
        /// Maps a relying service id to its relative choices; each enabled protocol adds one entry
        /// to every relying party's list, so 2 enabled protocols and 3 relying parties give 3 keys
        /// holding 2 choices each.
        /// </summary>
        private readonly IDictionary<string, RequestTokenChoices> RelativeChoices;
        /// <summary>
        /// Maps an enabled protocol name to the filter that decides, per request, whether that
        /// protocol's choice is offered; a choice whose protocol has no entry here is never
        /// returned.
        /// </summary>
        public readonly IDictionary<string, IChoiceRequestFilter> RequestFilters;

        public readonly IProtocolChoicesSettings ProtocolChoicesSettings;

        public ProtocolChoicesManagerBase(IProtocolChoicesSettings protocolChoicesSettings, ITokenManager tokenManager)
        {
            if (protocolChoicesSettings == null)
            {
                throw new ArgumentNullException("protocolChoicesSettings");
            }

            if (tokenManager == null)
            {
                throw new ArgumentNullException("tokenManager");
            }

            if (tokenManager.Services == null)
            {
                throw new ArgumentException("tokenManager.Services");
            }

            ProtocolChoicesSettings = protocolChoicesSettings;

            // The issuing service id must be non-empty and known to the token manager, otherwise
            // construction fails with a configuration error before any map is built.
            if (string.IsNullOrEmpty(ProtocolChoicesSettings.IssuingTokenServiceId) || !tokenManager.Services.ContainsKey(ProtocolChoicesSettings.IssuingTokenServiceId))
            {
                AuthTracer.Tracer.WriteError("The authentication protocol choices token service id: {0} is not valid", ProtocolChoicesSettings.IssuingTokenServiceId);
                throw new ConfigurationErrorsException(string.Format(Resources.AuthenticationProtocolChoicesTokenServiceInvalidFormat, ProtocolChoicesSettings.IssuingTokenServiceId));
            }

            // The service, then the maps, then BuildRelativeChoices must come in this order,
            // because the build reads IssuingTokenService.RelyingParties and writes into both
            // dictionaries.
            IssuingTokenService = tokenManager.Services[ProtocolChoicesSettings.IssuingTokenServiceId];
            RelativeChoices = new Dictionary<string, RequestTokenChoices>();
            RequestFilters = new Dictionary<string, IChoiceRequestFilter>();
            BuildRelativeChoices();
        }

        /// <summary>
        /// hostBaseUrl is not checked here; GetAbsoluteBaseUrl throws on it only when the token's
        /// service id has choices, so an empty host URL goes unnoticed for a service with none.
        /// </summary>
        public virtual RequestTokenChoices GetProtocolChoices(RequestToken requestToken, string hostBaseUrl, HttpRequestBase request)
        {
            if (requestToken == null)
            {
                throw new ArgumentNullException("requestToken");
            }

            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            return FilterAndConvertToAbsolute(requestToken, hostBaseUrl, request);
        }

        public bool IsProtocolEnabled(string protocol)
        {
            if (string.IsNullOrEmpty(protocol))
            {
                throw new ArgumentNullException("protocol");
            }

            // Answers from the settings directly, not from the maps built at construction; an
            // unknown protocol gives false rather than an exception.
            return ProtocolChoicesSettings.ProtocolChoices.ContainsKey(protocol) && ProtocolChoicesSettings.ProtocolChoices[protocol].IsEnabled;
        }

        public bool AnyProtocolsEnabled()
        {
            // True as soon as at least one configured protocol is enabled.
            return (ProtocolChoicesSettings.ProtocolChoices.Count(ChoiceEnabled()) > 0);
        }

        static private Func<KeyValuePair<string, IProtocolChoiceSettings>, bool> ChoiceEnabled()
        {
            return c => c.Value.IsEnabled;
        }

        public ITokenService IssuingTokenService { get; protected set; }

        /// <summary>
        /// Disabled protocols are skipped entirely, so they get neither choices nor a filter; an
        /// enabled protocol with no relying parties still gets a filter but adds no choices.
        /// </summary>
        protected void BuildRelativeChoices()
        {
            foreach (var protocol in ProtocolChoicesSettings.ProtocolChoices.Keys)
            {
                var choice = ProtocolChoicesSettings.ProtocolChoices[protocol];

                if (choice.IsEnabled)
                {
                    foreach (var relyingServiceId in IssuingTokenService.RelyingParties.Keys)
                    {
                        AddChoiceForRelyingService(relyingServiceId, choice.RelativeUrl, protocol);
                    }

                    // Properties may be null; in that case, or when the filter key is absent, the
                    // protocol gets the default filter.
                    if (choice.Properties != null && choice.Properties.ContainsKey(RequestFilterPropertyName))
                    {
                        try
                        {
                            // If this lookup throws, the protocol gets the deny filter, so its
                            // choices stay in RelativeChoices but are dropped at request time.
                            var requestFilter = ServiceLocation.GetInstance<IChoiceRequestFilter>(choice.Properties[RequestFilterPropertyName]);
                            RequestFilters.Add(protocol, requestFilter);
                        }
                        catch (Exception ex)
                        {
                            // Missing export is a terminal config exception => fail closed
                            AuthFrameworkLogger.ChoiceRequestFilterNotFound(protocol, choice.Properties[RequestFilterPropertyName], ex);
                            RequestFilters.Add(protocol, DenyRequestFilter);
                        }
                    }
                    else
                    {
                        RequestFilters.Add( protocol, DefaultRequestFilter );
                    }
                }
            }
        }

        protected virtual void AddChoiceForRelyingService(string relyingServiceId, string location, string protocol)
        {
            RequestTokenChoices choices;

            // The first choice for a relying service creates its list; later calls append, so
            // choices keep the order in which protocols were enumerated from settings.
            if (!RelativeChoices.TryGetValue(relyingServiceId, out choices))
            {
                choices = new RequestTokenChoices
                              {
                                  Choices = new List<RequestTokenChoice>()
                              };

                RelativeChoices.Add(relyingServiceId, choices);
            }

            choices.Choices.Add(new RequestTokenChoice
                                    {
                                        Location = location,
                                        Protocol = protocol
                                    });
        }

        /// <summary>
        /// Always returns a result with a non-null list, empty when nothing matches; a token whose
        /// ServiceId is not a relying party of the issuing service gets an empty list, not an
        /// error.
        /// </summary>
        protected virtual RequestTokenChoices FilterAndConvertToAbsolute(RequestToken requestToken, string hostBaseUrl, HttpRequestBase request)
        {
            var absoluteChoices = new RequestTokenChoices
                                      {
                                          Choices = new List<RequestTokenChoice>()
                                      };

            if (RelativeChoices == null || RelativeChoices.Count == 0 || RequestFilters == null || RequestFilters.Count == 0)
            {
                return absoluteChoices;
            }

            RequestTokenChoices choices;
            if (RelativeChoices.TryGetValue(requestToken.ServiceId, out choices))
            {
                // The base URL is computed once per call and only when choices exist, so its
                // argument checks run only on this path.
                var baseUrl = GetAbsoluteBaseUrl(request, hostBaseUrl);
                // A choice passes only if its protocol has a filter and that filter's
                // AddChoiceForRequest accepts this request.
                foreach (var choice in choices.Choices.Where(choice => RequestFilters.ContainsKey(choice.Protocol)).Where(choice => RequestFilters[choice.Protocol].AddChoiceForRequest(request)))
                {
                    // If the combined URL cannot be made well formed, CanonicaliseUrl yields an
                    // empty string and the choice is still added, with an empty Location.
                    absoluteChoices.Choices.Add(new RequestTokenChoice
                    {
                        Location = CanonicaliseUrl(RoutingHelper.PathCombine(baseUrl, choice.Location)),
                        Protocol = choice.Protocol
                    });
                }
            }

            return absoluteChoices;
        }

        /// <summary>
        /// Returns the input unchanged when it is already a well-formed absolute URI; otherwise it
        /// escapes the input and checks again. A location containing a space fails the first check,
        /// and escaping turns the space into %20. The escaped form is returned if it now passes,
        /// and an empty string if it does not.
        /// </summary>
        public static string CanonicaliseUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                AuthTracer.Tracer.WriteWarning("[ProtocolChoicesManager.CanonicaliseUrl] Empty string url provided.");
                return string.Empty;
            }

            if (Uri.IsWellFormedUriString(url, UriKind.Absolute))
            {
                return url;
            }

            var absoluteUrl = Uri.EscapeUriString(url);
            absoluteUrl = Uri.IsWellFormedUriString(absoluteUrl, UriKind.Absolute) ? absoluteUrl : string.Empty;

            if (AuthTracer.Tracer.TraceError && string.IsNullOrEmpty(absoluteUrl))
            {
                AuthTracer.Tracer.WriteError("[ProtocolChoicesManager.CanonicaliseUrl] Unable to create a well-formed url from: {0} returning an empty string", url);
            }

            return absoluteUrl;
        }

        public static string GetAbsoluteBaseUrl(HttpRequestBase request, string hostBaseUrl)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            if (string.IsNullOrEmpty(hostBaseUrl))
            {
                throw new ArgumentNullException("hostBaseUrl");
            }

            if (request.Url == null)
            {
                throw new ArgumentException("request.Url");
            }

            Uri uri;
            if (!Uri.TryCreate(hostBaseUrl, UriKind.Absolute, out uri))
            {
                throw new ArgumentOutOfRangeException("hostBaseUrl");
            }

            var appPath = string.Format("{0}{1}{2}", uri.Scheme, Uri.SchemeDelimiter, uri.Authority);
            appPath = RoutingHelper.PathCombine(appPath, request.ApplicationPath);

            // The trailing slash is guaranteed so that callers can combine relative locations
            // under the application path.
            if (!appPath.EndsWith("/"))
            {
                appPath += "/";
            }

            return appPath;
        }
    }
}
