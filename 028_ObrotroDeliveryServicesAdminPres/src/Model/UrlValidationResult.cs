using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Presentation.Properties;


namespace Obrotro.DeliveryServices.Admin.Presentation.Model
{
    /// <summary>
    /// Defines the results of URL validation
    /// </summary>
    public class UrlValidationResult
    {

        #region member vars

        // The resource string format should be 'UrlValidator_ValidateResult_' + name of this enum
        private enum UrlValidationResultCode
        {
            /// <summary>
            /// Each name here must match a resource string suffix, so renaming a member breaks the
            /// resource lookup convention stated above.
            /// </summary>
            Valid,
            Invalid,
            QueryStringNotAllowed,
            FragmentNotAllowed,
            AlreadyInTheList,
            PathNotAllowed,
            InvalidScheme,
            UserInfoNotAllowed
        }

        #endregion

        #region properties

        /// <summary>
        /// Determines which error string to show if validaiton failed
        /// </summary>
        private UrlValidationResultCode ResultCode { get; set; }

        /// <summary>
        /// Gets the message to show
        /// </summary>
        public string InvalidReason { get; private set; }

        #endregion

        #region static fields

        /// <summary>
        /// Gets a valid result
        /// </summary>
        public static readonly UrlValidationResult Valid = new UrlValidationResult(UrlValidationResultCode.Valid, string.Empty);

        /// <summary>
        /// Gets an invalid result
        /// </summary>
        public static readonly UrlValidationResult Invalid = new UrlValidationResult(UrlValidationResultCode.Invalid, Resources.UrlValidator_Validate_please_enter_a_valid_url);

        /// <summary>
        /// Gets a userinfo not allowed result
        /// </summary>
        public static readonly UrlValidationResult UserInfoNotAllowed = new UrlValidationResult(UrlValidationResultCode.UserInfoNotAllowed, Resources.UrlValidator_Validate_please_enter_a_valid_url);

        /// <summary>
        /// Gets a query string not allowed result
        /// </summary>
        public static readonly UrlValidationResult QueryStringNotAllowed = new UrlValidationResult(UrlValidationResultCode.QueryStringNotAllowed, Resources.UrlValidator_Validate_please_enter_a_valid_url);
        /// <summary>
        /// Gets a fragment not allowed result
        /// </summary>
        public static readonly UrlValidationResult FragmentNotAllowed = new UrlValidationResult(UrlValidationResultCode.FragmentNotAllowed, Resources.UrlValidator_Validate_please_enter_a_valid_url);

        ///<summary>
        /// Gets a path not allowed result
        /// </summary>
        public static readonly UrlValidationResult PathNotAllowed = new UrlValidationResult(UrlValidationResultCode.PathNotAllowed, Resources.UrlValidator_Validate_The_URL_must_not_include_a_path);

        #endregion

        #region constructors

        /// <summary>
        /// Returns a UrlValidationResult representing a url already in the list.
        /// </summary>
        /// <param name="existingUrl">The existing URL</param>
        /// <returns>a UrlValidationResult representing a url already in the list.</returns>
        public static UrlValidationResult AlreadyInTheList(string existingUrl)
        {
            // The existing URL is substituted into the resource format, so that format must
            // contain a {0} placeholder or the URL is silently left out.
            return new UrlValidationResult(UrlValidationResultCode.AlreadyInTheList, string.Format(Resources.UrlValidator_Validate_The_URL_you_have_specified_is_already_in_the_list, existingUrl));
        }

        /// <summary>
        /// Returns a UrlValidationResult representing a url scheme that is invalid (HTTP/HTTPS expected)
        /// </summary>
        /// <returns></returns>
        public static UrlValidationResult InvalidScheme()
        {
            // With no schemes given, the message lists only HTTP and HTTPS as the accepted
            // schemes.
            return InvalidScheme(new[] {System.Uri.UriSchemeHttp, System.Uri.UriSchemeHttps});
        }

        /// <summary>
        /// Returns a UrlValidationResult representing a url scheme that is invalid with expected schemes.
        /// </summary>
        /// <param name="schemes">schemes</param>
        /// <returns></returns>
        public static UrlValidationResult InvalidScheme(IEnumerable<string> schemes)
        {
            // Schemes are joined with the localized separator, so with "http" and "https" the
            // message gets "http" + separator + "https"; an empty sequence yields an empty list in
            // the message.
            var reason = string.Format(Resources.UrlValidator_Validate_The_URL_scheme_must_be_one_of_the_following,
                                    string.Join(Resources.ListStringItemSeparator, schemes.ToArray()));
            return new UrlValidationResult(UrlValidationResultCode.InvalidScheme, reason);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="resultCode">The result code</param>
        /// <param name="invalidReason">Invalid reason (for string representation)</param>
        private UrlValidationResult(UrlValidationResultCode resultCode, string invalidReason)
        {
            // The code alone decides equality; the reason text is only for display and is not
            // compared.
            ResultCode = resultCode;
            InvalidReason = invalidReason;
        }

        #endregion

        #region overrides

        /// <summary>
        /// Determines whether the specified Object is equal to this instance.
        /// </summary>
        /// <returns>
        /// true if the specified Object is equal to the current Object; otherwise, false.
        /// </returns>
        /// <param name="obj">The object to compare</param>
        public override bool Equals(object obj)
        {
            // Equality ignores InvalidReason, so two AlreadyInTheList results for different URLs
            // compare equal, and UserInfoNotAllowed never equals Invalid even though both show the
            // same message.
            if (obj == null)
            {
                return false;
            }

            var result = obj as UrlValidationResult;
            if (result == null)
            {
                return false;
            }

            // both are the same result code, so that's all we need to test
            return ResultCode == result.ResultCode;
        }

        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        /// <returns>
        /// A hash code for the current Object.
        /// </returns>
        public override int GetHashCode()
        {
            // Hash follows the result code only, matching Equals so results with the same code
            // land in the same bucket.
            return ResultCode.GetHashCode();
        }

        /// <summary>
        /// Equality operator
        /// </summary>
        /// <param name="res1"></param>
        /// <param name="res2"></param>
        /// <returns></returns>
        public static bool operator ==(UrlValidationResult res1, UrlValidationResult res2)
        {
            // Reference check first covers both null and the shared static instances without
            // calling Equals.
            if (ReferenceEquals(res1, res2))
            {
                return true;
            }

            // Casting to object avoids recursing into this operator when testing for null.
            if (((object) res1 == null) || ((object) res2 == null))
            {
                return false;
            }

            return res1.Equals(res2);
        }

        /// <summary>
        /// Inequality operator
        /// </summary>
        /// <param name="res1"></param>
        /// <param name="res2"></param>
        /// <returns></returns>
        public static bool operator !=(UrlValidationResult res1, UrlValidationResult res2)
        {
            return !(res1 == res2);
        }

        /// <summary>
        /// Converts to string representation
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Returns the code name, not the user message; use InvalidReason for display text.
            return ResultCode.ToString();
        }

        #endregion
    }

}
