using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Mvc.Utilities
{
    /// <summary>
    /// Supports MIME type negotiation with a client.
    /// </summary>
    /// <remarks>
    /// Can be used for general purposes, but was designed for use with <see cref="AcceptResponseContentTypesAttribute"/>
    /// as an MVC controller action parameter or an action filter.
    /// </remarks>
    public class ContentTypeHelper
    {
        private const string TokenWildcard = "*";
        private const char TokenSeparator = '/';

        /// <summary>
        /// A request with no Accept header yields an empty list, and negotiation then finds
        /// nothing.
        /// </summary>
        public ContentTypeHelper(HttpRequestBase httpRequest)
            : this(httpRequest.AcceptTypes)
        {
        }

        public ContentTypeHelper(string[] acceptableContentTypes)
        {
            AcceptableContentTypes = (acceptableContentTypes ?? new string[0]).ToList();
        }

        public List<string> AcceptableContentTypes { get; private set; }

        /// <summary>
        /// Determines if a given content type appears in the list of acceptable content types.
        /// </summary>
        /// <param name="contentType">The MIME type to check.</param>
        /// <returns>True if the content type is acceptable.</returns>
        public bool IsAcceptableContentType(string contentType)
        {
            var isOk = AcceptableContentTypes.Any(acceptableContentType => ContentTypeMatches(acceptableContentType, contentType));
            return isOk;
        }

        /// <summary>
        /// Determines if every content type provided is acceptable.
        /// </summary>
        /// <param name="contentTypes">The MIME types to check.</param>
        /// <returns>True if there is at least one acceptable content type, and all of the requested content types
        /// appear in the list of acceptable content types.</returns>
        public bool AreAllAcceptableContentTypes(IEnumerable<string> contentTypes)
        {
            // An empty Accept list is always false here, even when contentTypes is empty.
            var isOk = !AcceptableContentTypes.IsNullOrEmpty() && contentTypes.All(IsAcceptableContentType);
            return isOk;
        }

        /// <summary>
        /// Finds the best content type to serve up for a set of content types.
        /// </summary>
        /// <param name="contentTypes">The content types, in order of priority.</param>
        /// <returns>The highest priority mutually acceptable content type, or null if none were acceptable or no
        /// acceptable content types were available.</returns>
        public string FindBestContentType(IEnumerable<string> contentTypes)
        {
            // With no Accept types, null is returned, so the attribute answers 406.
            if (AcceptableContentTypes.IsNullOrEmpty())
            {
                return null;
            }

            foreach (var acceptableContentType in AcceptableContentTypes)
            {
                foreach (var contentType in contentTypes)
                {
                    if (ContentTypeMatches(acceptableContentType, contentType))
                    {
                        return contentType;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Determines if a content type matches a more generic MIME type.
        /// </summary>
        /// <param name="candidateContentType">The generic MIME type, which may contain wildcards.</param>
        /// <param name="contentType">The more specific MIME type.</param>
        /// <returns>True if the MIME type is the same or more specific than the candidate type.</returns>
        public static bool ContentTypeMatches(string candidateContentType, string contentType)
        {
            if (candidateContentType == null || contentType == null)
            {
                return false;
            }

            candidateContentType = StripQuality(candidateContentType);

            // Straight match works with MIME type descriptions like type/subtype;suffix:setting;parameter=value
            if (candidateContentType.Equals(contentType))
            {
                return true;
            }

            // Otherwise process any wildcards
            if (!candidateContentType.Contains(TokenWildcard))
            {
                return false;
            }

            // With a wildcard present, both have to be plain type/subtype MIME types
            var candidateTypeBits = candidateContentType.Split(TokenSeparator);
            var typeBits = contentType.Split(TokenSeparator);
            var bitCountOk = candidateTypeBits.Length == 2 && typeBits.Length == 2;
            // Index 0 always exists after a split, but index 1 is only read when bitCountOk is
            // true, through the short-circuit below.
            var typeBitsOk = WildcardTokenMatch(candidateTypeBits[0], typeBits[0]);
            var isOk = bitCountOk && typeBitsOk && WildcardTokenMatch(candidateTypeBits[1], typeBits[1]);
            return isOk;
        }

        /// <summary>
        /// A wildcard matches only as a whole token, so "x*" is not treated as a pattern.
        /// </summary>
        private static bool WildcardTokenMatch(string candidateToken, string token)
        {
            var isOk = candidateToken.Equals(token) || candidateToken.Equals(TokenWildcard);
            return isOk;
        }

        /// <summary>
        /// Removes the quality parameter, and any accept parameters after it, from an Accept entry.
        /// </summary>
        private static string StripQuality(string contentType)
        {
            var kept = contentType.Split(';').TakeWhile(part => !part.Trim().StartsWith("q=", StringComparison.OrdinalIgnoreCase));
            return string.Join(";", kept).Trim();
        }
    }
}
