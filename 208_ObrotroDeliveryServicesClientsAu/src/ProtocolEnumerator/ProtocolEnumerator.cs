/*
 * Discovers which authentication protocols a service offers. Initialise stores the service's
 * challenge and two token lifetimes. GetProtocolListForService then makes two token requests. The
 * first, sent to the challenge's first location, is expected to fail with a new challenge naming
 * the protocols service. The second asks that service for its choices and keeps them in
 * ProtocolChoices. FindProtocol searches the stored choices, and the factory creates a new
 * enumerator per call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

using Obrotro.DeliveryServicesClients.Utilities;

using Obrotro.DeliveryServices.Security.Messages;

namespace Obrotro.DeliveryServicesClients.Authentication.ProtocolEnumerator
{
    public class Constants
    {
        public const string AUTHORIZATION = "Authorization";
        public const string OBNEZO = "ObneZo";
    }

    class ProtocolEnumerator : IProtocolEnumerator
    {
        public ObneZoChallenge ServiceChallenge { get; private set; }
        /// <summary>
        /// Null when there is no challenge yet or it has no request URI; otherwise the absolute URI
        /// at which the service was requested.
        /// </summary>
        public string ServiceUrl
        {
            get
            {
                return ServiceChallenge == null ?
                           null : ServiceChallenge.RequestUri != null ?
                           ServiceChallenge.RequestUri.AbsoluteUri : null;
            }
        }
        public TimeSpan PrimaryTokenLifeTime { get; private set; }
        public TimeSpan ServiceTokenLifeTime { get; private set; }
        public IDictionary<string, string> ExtraProtocolHeaders { get; private set; }

        public RequestTokenChoices ProtocolChoices { get; private set; }
        public string TokenForServiceUrl { get; private set; }
        public string ProtocolsServiceUrl { get; private set; }
        public ObneZoChallenge TokenForServiceChallenge { get; private set; }

        /// <summary>
        /// Must run before GetProtocolListForService, which reads the challenge and lifetimes
        /// stored here. Both lifetimes must be strictly positive. extraProtocolHeaders may be null,
        /// since the token request skips a null header set.
        /// </summary>
        public void Initialise(ObneZoChallenge serviceChallenge, TimeSpan primaryTokenLifeTime, TimeSpan serviceTokenLifeTime, IDictionary<string, string> extraProtocolHeaders)
        {
            if (serviceChallenge == null)
            {
                throw new ArgumentNullException("serviceChallenge");
            }

            if (primaryTokenLifeTime <= TimeSpan.Zero)
            {
                throw new ArgumentOutOfRangeException("primaryTokenLifeTime");
            }

            if (serviceTokenLifeTime <= TimeSpan.Zero)
            {
                throw new ArgumentOutOfRangeException("serviceTokenLifeTime");
            }

            ServiceChallenge = serviceChallenge;
            PrimaryTokenLifeTime = primaryTokenLifeTime;
            ServiceTokenLifeTime = serviceTokenLifeTime;
            ExtraProtocolHeaders = extraProtocolHeaders;
        }

        public RequestTokenChoices GetProtocolListForService()
        {
            // Send a request to the token resource (aka tokenservice aka STS) for a primary token to use on the protocol/plugin STS (PSTS)
            // Do it in 2 steps - first step gets a token for the PSTS
            // Would be simpler to just do 1 call on TSTS, directed to "urn:obrotro:delivery-services:1:protocols:get" with x seconds
            // but could be a different token realm, so have to use the 2 step approach
            TokenForServiceUrl = ServiceChallenge.Locations[0];
            string tokenForServiceRealm = ServiceChallenge.Realm;
            // The first request carries the service token lifetime and names the original service;
            // its answer is the challenge pointing at the protocols service.
            TokenForServiceChallenge = GetTokenForServiceChallenge(TokenForServiceUrl, tokenForServiceRealm, ServiceUrl, ServiceTokenLifeTime);

            // Only the first location of each challenge is used. The second request presents the
            // token service URL and the primary token lifetime.
            ProtocolsServiceUrl = TokenForServiceChallenge.Locations[0];
            string protocolsServiceRealm = TokenForServiceChallenge.Realm;
            ProtocolChoices = GetProtocolsList(ProtocolsServiceUrl, protocolsServiceRealm, TokenForServiceUrl, PrimaryTokenLifeTime);
            return ProtocolChoices;
        }

        /// <summary>
        /// Returns a challenge only when the POST fails with a WebException carrying an ObneZo
        /// challenge, which is parsed relative to the token service URL. Any other WebException is
        /// rethrown. A successful response counts as unexpected and raises
        /// UnexpectedResponseContentTypeException with its content type.
        /// </summary>
        public static ObneZoChallenge GetTokenForServiceChallenge(string tokenForServiceUrl, string serviceRealm, string serviceUrl, TimeSpan serviceTokenLifeTime)
        {
            // The lifetime goes out through TimeSpan.ToString, so one hour is sent as "01:00:00";
            // the template is left empty.
            var requestToken = new RequestToken()
            {
                ServiceId = serviceRealm,
                ServiceUrl = serviceUrl,
                RequestedLifetime = serviceTokenLifeTime.ToString(),
                RequestTokenTemplate = string.Empty
            };
            HttpWebResponse response = null;

            try
            {
                response = TokenRequestClient.SendTokenRequest(tokenForServiceUrl, requestToken, null, null, null, null, null);
            }
            catch (WebException exc)
            {
                if (ObneZoChallenge.IsObneZoChallenge(exc))
                {
                    var serviceChallenge = ObneZoChallenge.Parse(exc, new Uri(tokenForServiceUrl));
                    return serviceChallenge;
                }

                throw;
            }

            throw new Exceptions.UnexpectedResponseContentTypeException(response.ContentType);
        }
        
        private RequestTokenChoices GetProtocolsList(string protocolsServiceUrl, string tokenForServiceRealm, string tokenForServiceUrl, TimeSpan primaryTokenLifeTime)
        {
            var requestToken = new RequestToken()
            {
                ServiceId = tokenForServiceRealm,
                ServiceUrl = tokenForServiceUrl,
                RequestedLifetime = primaryTokenLifeTime.ToString(),
                RequestTokenTemplate = string.Empty
            };
            // Unlike the first request, this one relays ExtraProtocolHeaders.
            HttpWebResponse response = TokenRequestClient.SendTokenRequest(protocolsServiceUrl, requestToken, null, null, null, null, ExtraProtocolHeaders);

            string contents;
            // The body is read in full before the content type is checked, so the stream is
            // consumed whatever the outcome. A null stream raises a WebException.
            using (Stream respStream = response.GetResponseStream())
            {
                if (respStream == null)
                {
                    throw new WebException("Null response stream.");
                }

                using (StreamReader reader = new StreamReader(respStream))
                {
                    contents = reader.ReadToEnd();
                }
            }

            // A prefix match, so a content type followed by parameters such as a charset still
            // passes.
            if (response.ContentType.StartsWith("application/vnd.obrotro.requesttokenchoices+xml", StringComparison.Ordinal))
            {
                return ProcessRequestTokenChoices(contents);
            }

            throw new WebException("Unexpected Content-type for Request Token choices: " + response.ContentType);
        }


        /// <summary>
        /// A null or empty name throws. If there are no choices, or GetProtocolListForService has
        /// not run yet, the result is null. Otherwise the first choice whose Protocol matches by
        /// ordinal, case-sensitive comparison is returned, so with duplicates the earliest wins.
        /// </summary>
        public RequestTokenChoice FindProtocol(string protocolName)
        {
            if (String.IsNullOrEmpty(protocolName))
            {
                throw new ArgumentNullException("protocolName");
            }

            if (ProtocolChoices == null || ProtocolChoices.Choices == null || ProtocolChoices.Choices.Count == 0)
            {
                return null;
            }

            return ProtocolChoices.Choices.FirstOrDefault(c => protocolName.Equals(c.Protocol));
        }

        private static RequestTokenChoices ProcessRequestTokenChoices(string contents)
        {
            // write response contents to a stream so we can use the RTC utility method
            // we can't access the response stream again so we work with the contents in memory
            var stream = new MemoryStream();
            byte[] buffer = Encoding.UTF8.GetBytes(contents);
            stream.Write(buffer, 0, buffer.Length);
            // Rewinding is required: without it, Read would start after the written bytes and find
            // nothing.
            stream.Position = 0;

            var rtc = RequestTokenChoices.Read(stream);
            stream.Close();

            return rtc;
        }
    }

    public class ProtocolEnumeratorFactory : IProtocolEnumeratorFactory
    {
        public IProtocolEnumerator CreateInstance()
        {
            return new ProtocolEnumerator();
        }
    }
}
