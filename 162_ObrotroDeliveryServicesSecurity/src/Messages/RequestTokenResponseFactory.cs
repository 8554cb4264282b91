/*
 * Builds a token response of type T for a request that has been checked. Create gathers claims
 * from GetClaims and turns them into a principal through the token service's principal factory. It
 * asks the service for a token for the stored copy of the request, maps that token onto a new T
 * with CreateFromToken, and then calls the AddExtensions hook. Read deserializes a T from a stream
 * and rejects responses that fail IsValid. Both conversions wrap failures in
 * RequestTokenResponseException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Principal;
using System.Xml;
using System.Xml.Serialization;

using Obrotro.DeliveryServices.Security.Claims;
using Obrotro.DeliveryServices.Security.Claims.Abstractions;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Messages.Exceptions;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using Obrotro.DeliveryServices.Security.Properties;

namespace Obrotro.DeliveryServices.Security.Messages
{
    public partial class RequestTokenResponseFactory<T> where T : RequestTokenResponse, new()
    {
        private readonly ITokenService service;
        private readonly RequestToken reqToken;

        /// <summary>
        /// Null arguments raise ArgumentNullException, and a request that fails its own IsValid
        /// check raises RequestTokenException.
        /// </summary>
        public RequestTokenResponseFactory(ITokenService tokenService, RequestToken requestToken)
        {
            if (tokenService == null)
            {
                throw new ArgumentNullException("tokenService");
            }

            if (requestToken == null)
            {
                throw new ArgumentNullException("requestToken");
            }

            if (!requestToken.IsValid)
            {
                throw new RequestTokenException();
            }           

            // Only these four fields are carried over, into a new RequestToken, so later changes
            // to the caller's object do not reach the factory.
            reqToken = new RequestToken
            {
                RequestedLifetime = requestToken.RequestedLifetime,
                RequestTokenTemplate = requestToken.RequestTokenTemplate,
                ServiceId = requestToken.ServiceId,
                ServiceUrl = requestToken.ServiceUrl
            };
            
            service = tokenService;
        }

        protected RequestToken RequestToken
        {
            get
            {
                return reqToken;
            }
        }

        protected ITokenService TokenService
        {
            get { return service; }
        }
        
        /// <summary>
        /// The order matters: claims are needed to issue the token, and extensions are added only
        /// after the base fields are filled.
        /// </summary>
        public T Create()
        {
            IEnumerable<Claim> claims = GetClaims();
            IToken token = GetAuthenticationToken(claims);

            var tokenResp = RequestTokenResponseFactory<T>.CreateFromToken(token);
            AddExtensions(tokenResp);

            return tokenResp;
        }
        
        protected IToken GetAuthenticationToken(IEnumerable<Claim> claims)
        {
            if (null == claims)
            {
                throw new ArgumentNullException("claims");
            }

            // The identity is built from UserIdentity and AuthenticationTypeId. The principal is
            // then issued a token for the copied request, not for the caller's object.
            IIdentity identity = new IdentityBase(UserIdentity, AuthenticationTypeId, true);
            IClaimsPrincipal principal = TokenService.ClaimsPrincipalFactory.CreatePrincipal(identity, claims);
            IToken token = TokenService.TokenForService(principal, RequestToken);

            return token;
        }
        
        /// <summary>
        /// An empty hook; subclasses override it to fill extra fields on the finished response,
        /// such as a credential update list.
        /// </summary>
        protected virtual void AddExtensions(T tokenResponse)
        {
        }

        public static T Read(Stream stream)
        {
            try
            {
                // The serializer's default namespace is the base response namespace, and this is
                // used for every T.
                XmlSerializer serializer = new XmlSerializer(typeof(T), RequestTokenResponse.Namespace);
                // DTDs are refused, and whitespace-only nodes are dropped so element values come
                // back without padding.
                var reader = new XmlTextReader(stream)
                {
                    WhitespaceHandling = WhitespaceHandling.None,
                    DtdProcessing = DtdProcessing.Prohibit
                };

                // XML with a different root fails inside Deserialize with
                // InvalidOperationException, which the catch below wraps.
                var resp = (T)serializer.Deserialize(reader);

                // IsValid traces the fields that failed. This exception is not an
                // InvalidOperationException, so it leaves the method unwrapped.
                if ((resp != null) && (!resp.IsValid))
                {
                    throw new RequestTokenResponseException();
                }
                return resp;                
            }
            catch (InvalidOperationException ex)
            {
                // Serializer errors are traced and then rethrown with the XmlReadError message and
                // the original error as inner exception.
                Security.Diagnostics.Trace.Tracer.WriteError("RequestTokenResponse.Read() Serialization error: {0}", ex);
                throw new RequestTokenResponseException(Resources.XmlReadError, ex);
            }
        }

        /// <summary>
        /// SetTokenLifetime stores the issued and expiry times in UTC "o" format and the lifetime
        /// as their difference. For example, a start of 10:00 and an expiry of 11:30 give a
        /// lifetime of 01:30:00. It throws if the expiry comes before the start.
        /// </summary>
        public static T CreateFromToken(IToken token)
        {
            if (token == null)
            {
                throw new ArgumentNullException("token");
            }

            // An empty relying-party id or serialized token, or a null template, makes the
            // matching setter throw here.
            var toRet = new T
            {
                ServiceId = token.RelyingParty.Id,
                Token = token.Serialize(),
                TokenTemplate = token.RequiredTokenTemplate,
            };

            toRet.SetTokenLifetime(token.Start, token.Expiry);

            return toRet;
        }
    }
}
