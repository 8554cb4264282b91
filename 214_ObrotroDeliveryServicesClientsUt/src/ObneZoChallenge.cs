/*
 * Turns a WWW-Authenticate header, given as text or taken from a WebException's response, into an
 * ObneZoChallenge. The text is accepted only if it contains the scheme name. Everything before the
 * first occurrence of that name is dropped, and PairParser splits the rest into quoted key=value
 * pairs. Realm, token template, reason and service-root hint are copied from their keys, locations
 * are split on '|', and the request URI is stored unchanged.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace Obrotro.DeliveryServicesClients.Utilities
{
	/// <summary>
	/// Parsed form of a WWW-Authenticate challenge of the ObneZo scheme; every field except
	/// RequestUri is null when its key is absent.
	/// </summary>
	public class ObneZoChallenge
	{
		public static readonly string OBNEZO_TYPE = "ObneZo";

		private const string RealmName = "realm";
		private const string RequestTokenTemplateName = "reqtokentemplate";
		private const string ReasonName = "reason";
		private const string LocationsName = "locations";
        private const string ServiceRootHintName = "serviceroot-hint";

		private const string WWW_AUTHENTICATE_HEADER = "WWW-Authenticate";

		public List<string> Locations { get; private set; }
		public string Realm { get; private set; }
		public string RequiredTokenTemplate { get; private set; }
		public string Reason { get; private set; }
		public Uri RequestUri { get; private set; }
		public string ServiceRootHint { get; private set; }

		/// <summary>
		/// Throws on a null or empty challenge and returns null when the text does not contain the
		/// ObneZo scheme name.
		/// </summary>
		public static ObneZoChallenge Parse(string challenge, Uri requestUrl)
		{
			if (string.IsNullOrEmpty(challenge))
			{
				throw new ArgumentNullException("challenge");
			}

			if (!IsObneZoChallenge(challenge))
			{
				return null;
			}

			// Example: Basic realm="a", ObneZo realm="b" is cut so it starts at ObneZo, so Realm
			// becomes b, not a.
			var authChallenge = GetObneZoChallenge(challenge);

			var challengeData = PairParser.ParsePairs(authChallenge);

			var realm = GetRealm(challengeData);
			var tokenTemplate = GetRequiredTokenTemplateFromChallenge(challengeData);
			var reason = GetReasonFromChallenge(challengeData);
            var ServiceRootHint = GetServiceRootHintFromChallenge(challengeData);
			var locations = GetLocationsFromChallenge(challengeData);

			return new ObneZoChallenge
			{
				Locations = locations,
				Realm = realm,
				Reason = reason,
				RequiredTokenTemplate = tokenTemplate,
				RequestUri = requestUrl,
                ServiceRootHint = ServiceRootHint
			};
		}

		/// <summary>
		/// Returns null, rather than throwing, for any exception that is not a protocol error
		/// carrying a ObneZo header; throws only when webException is null.
		/// </summary>
		public static ObneZoChallenge Parse(WebException webException, Uri requestUri)
		{
			if (!IsObneZoChallenge(webException))
			{
				return null;
			}

			// The header is known to be non-empty here and to contain the scheme name, so the
			// string overload returns a challenge rather than throwing or giving null.
			return Parse(webException.Response.Headers[WWW_AUTHENTICATE_HEADER], requestUri);
		}

		public static bool IsObneZoChallenge(string challenge)
		{
			if (string.IsNullOrEmpty(challenge))
			{
				throw new ArgumentNullException("challenge");
			}

			// The scheme name may appear anywhere, even inside a value, and it is matched
			// case-sensitively.
			return challenge.Contains(OBNEZO_TYPE);
		}

		public static bool IsObneZoChallenge(WebException webException)
		{
			if (webException == null)
			{
				throw new ArgumentNullException("webException");
			}

			// The conditions short-circuit in order, so the headers are indexed only after
			// Response and Headers are known to be non-null, and the string check never gets an
			// empty value.
			return webException.Status == WebExceptionStatus.ProtocolError &&
				   webException.Response != null &&
				   webException.Response.Headers != null &&
				   !string.IsNullOrEmpty(webException.Response.Headers[WWW_AUTHENTICATE_HEADER]) &&
				   IsObneZoChallenge(webException.Response.Headers[WWW_AUTHENTICATE_HEADER]);
		}

		/// <summary>
		/// Unlike Parse, this does not check for the scheme name first: text without it makes
		/// IndexOf return -1, and Substring then throws ArgumentOutOfRangeException.
		/// </summary>
		public static string GetRealm(string challenge)
		{
			var authChallenge = GetObneZoChallenge(challenge);

			var challengeData = PairParser.ParsePairs(authChallenge);

			return GetValue(challengeData, RealmName);
		}

		private static string GetObneZoChallenge(string challenge)
		{
			return challenge.Substring(challenge.IndexOf(OBNEZO_TYPE));
		}

		private static string GetRealm(IDictionary<string, string> challengeData)
		{
			return GetValue(challengeData, RealmName);
		}

		private static string GetRequiredTokenTemplateFromChallenge(IDictionary<string, string> challengeData)
		{
			return GetValue(challengeData, RequestTokenTemplateName);
		}

		private static string GetServiceRootHintFromChallenge(IDictionary<string, string> challengeData)
		{
			return GetValue(challengeData, ServiceRootHintName);
		}

		private static string GetReasonFromChallenge(IDictionary<string, string> challengeData)
		{
			return GetValue(challengeData, ReasonName);
		}

		private static List<string> GetLocationsFromChallenge(IDictionary<string, string> challengeData)
		{
			string locations;
			challengeData.TryGetValue(LocationsName, out locations);
			if (locations == null)
			{
				return null;
			}

			// Example: a|b gives [a, b]; an empty value gives a list holding one empty string,
			// while a missing key gives null.
			var locationList = new List<string>(locations.Split('|'));
			return locationList;
		}

		/// <summary>
		/// A missing key yields null because TryGetValue leaves value at its default.
		/// </summary>
		private static string GetValue(IDictionary<string, string> challengeData, string key)
		{
			string value;
			challengeData.TryGetValue(key, out value);
			return value;
		}
	}
}
