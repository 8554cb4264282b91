using System;
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    /// <summary>
    /// Checks a single administrator-entered URL against the configured rules and reports the first
    /// rule it breaks. The properties are read on every Validate call, so change them before
    /// validating, not during.
    /// </summary>
    public class UrlValidator
    {
        /// <summary>
        /// Initializes a new instance of the UrlValidator.
        /// </summary>
        public UrlValidator()
        {
            ForceEmptyPath = false;
            InitialUrl = string.Empty;
            // An empty list means no URL is rejected as a duplicate. Setting this to null also
            // disables the duplicate check.
            InvalidUrls = new List<string>();
            AllowQueryString = false;
            AllowFragment = false;
            // Only http and https are accepted by default. Setting this to null accepts any scheme
            // that Uri can parse.
            AllowedSchemes = new List<string> { Uri.UriSchemeHttp, Uri.UriSchemeHttps };
        }

        /// <summary>
        /// When set to true indicates whether the validated url path must be empty string.
        /// </summary>
        /// <remarks>
        /// Default value is false.
        /// </remarks>
        public bool ForceEmptyPath { get; set; }

        /// <summary>
        /// When set to true indicates whether the validated url can contain a query string.
        /// </summary>
        /// <remarks>
        /// Default value is false.
        /// </remarks>
        public bool AllowQueryString { get; set; }

        /// <summary>
        /// When set to true indicates whether the validated url can contain a fragment.
        /// </summary>
        /// <remarks>
        /// Default value is false.
        /// </remarks>
        public bool AllowFragment { get; set; }

        /// <summary>
        /// Indicates the url that is going to be validated via the Validate method.
        /// </summary>
        public string InitialUrl { get; set; }

        /// <summary>
        /// Collection of invalid urls which is used when checking for duplicates.
        /// </summary>
        public IEnumerable<string> InvalidUrls { get; set; }

        /// <summary>
        /// Gets or sets the accepted URI schemes.
        /// </summary>
        public IEnumerable<string> AllowedSchemes { get; set; }

        /// <summary>
        /// Determine whether url is valid
        /// </summary>
        /// <param name="urlToValidate">The url that should be validated.</param>
        /// <returns>Valid or the exact problem with the url.</returns>
        public UrlValidatorResultCode Validate(string urlToValidate)
        {
            // Checks run in a fixed order and the first failure wins. A malformed URL is always
            // reported as NotWellFormed, even if it also breaks later rules.
            if (!IsValidUrl(urlToValidate, out Uri validatedUri))
            {
                return UrlValidatorResultCode.NotWellFormed;
            }

            // Uri.UserInfo alone is not relied on. HasUserSeparator also rejects any '@' left in
            // the absolute form of the URI.
            if (!string.IsNullOrEmpty(validatedUri.UserInfo) || HasUserSeparator(validatedUri))
            {
                return UrlValidatorResultCode.UserInfoNotAllowed;
            }

            if (!AllowQueryString && !string.IsNullOrEmpty(validatedUri.Query))
            {
                return UrlValidatorResultCode.QueryStringNotAllowed;
            }

            if (!AllowFragment && !string.IsNullOrEmpty(validatedUri.Fragment))
            {
                return UrlValidatorResultCode.FragmentNotAllowed;
            }

            // The URL being edited may keep its own value. Comparing it to InitialUrl stops it
            // from being reported as a duplicate of itself.
            if (InitialUrl != urlToValidate && InvalidUrls != null &&
                InvalidUrls.Any(st => string.Equals(st, urlToValidate, StringComparison.OrdinalIgnoreCase)))
            {
                return UrlValidatorResultCode.AlreadyInTheList;
            }

            if (ForceEmptyPath && validatedUri.AbsolutePath != "/")
            {
                return UrlValidatorResultCode.PathNotAllowed;
            }

            // Contains uses the default string comparer. This works because Uri.Scheme is always
            // lower case and the default schemes are lower case too.
            if (AllowedSchemes != null && !AllowedSchemes.Contains(validatedUri.Scheme))
            {
                return UrlValidatorResultCode.InvalidScheme;
            }

            return UrlValidatorResultCode.Valid;
        }

        private static bool HasUserSeparator(Uri uri)
        {
            string uriStringValue = uri.AbsoluteUri;
            uriStringValue = uriStringValue.Replace($"{uri.Scheme}{Uri.SchemeDelimiter}", string.Empty);
            int indexOfPath = uriStringValue.IndexOf('/');
            int atSignIndex = uriStringValue.IndexOf('@');

            if (indexOfPath != -1 && atSignIndex != -1 && atSignIndex < indexOfPath)
            {
                return true;
            }

            return atSignIndex != -1;
        }

        private static bool IsValidUrl(string url, out Uri uri)
        {
            uri = null;
            if (string.IsNullOrEmpty(url))
            {
                return false;
            }

            string trimmedUrl = url.Trim();
            if (trimmedUrl != url)
            {
                return false;
            }

            if (!EndWithMaximumOneSlash(trimmedUrl))
            {
                return false;
            }

            // IsWellFormedUriString is stricter than TryCreate, for example about unescaped
            // characters. Both must pass, and TryCreate also supplies the parsed Uri.
            if (!Uri.IsWellFormedUriString(trimmedUrl, UriKind.Absolute))
            {
                return false;
            }

            if (!Uri.TryCreate(trimmedUrl, UriKind.Absolute, out uri))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Normalize the url by performing the following:
        /// 1. Converts the url to lower case. This way If https://www.google.com is in the list
        ///    then https://WWW.GooGle.com will also be considered duplicate.
        /// 2. Removes the last / symbol. This way if https://www.google.com is in the list
        ///    then https://www.google.com/ will also be considered duplicate.
        /// 3. If url has a query parameter before the ? should be a slash. 
        ///    This supports supporting urls like: https://portal.example:443?wctx=rm=1&pc=samlp:version%3D2.0%26id%3Ddbasd%26issuer%3D
        ///    which should be converted to https://portal.example:443/?wctx=rm=1&pc=samlp:version%3D2.0%26id%3Ddbasd%26issuer%3D
        /// 4. If url has a fragment before the # should be a slash. 
        ///    This supports supporting urls like: https://portal.example:443#wctx
        ///    which should be converted to https://portal.example:443/#wctx
        /// </summary>
        /// <param name="url">The url that should be normalized</param>
        /// <returns>Normalized url</returns>
        private static string NormalizeUrl(string url)
        {
            // The trailing slash is removed before lower-casing, and the slashes inserted below
            // add characters back. EndWithMaximumOneSlash depends on this length arithmetic.
            var normalizedUrl = url.TrimEnd('/').ToLower();

            var questionMarkIndex = normalizedUrl.IndexOf('?');
            var hashIndex = normalizedUrl.IndexOf('#');

            if (questionMarkIndex > 0 && normalizedUrl[questionMarkIndex - 1] != '/')
            {
                normalizedUrl = normalizedUrl.Insert(questionMarkIndex, "/");
            }

            // When there is no '?', questionMarkIndex is -1, so this check applies to any '#' that
            // has a character before it.
            if (hashIndex > questionMarkIndex && normalizedUrl[hashIndex - 1] != '/')
            {
                normalizedUrl = normalizedUrl.Insert(hashIndex, "/");
            }

            return normalizedUrl;
        }

        private static bool EndWithMaximumOneSlash(string url)
        {
            return url.Length - NormalizeUrl(url).Length <= 1;
        }
    }
}
