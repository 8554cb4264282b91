/*
 * Turns the result code from the base CoreUtilities.UrlValidator into a UrlValidationResult that
 * carries a user-facing reason. Most codes map to shared static instances. AlreadyInTheList and
 * InvalidScheme build new results so their text can include the entered URL or the validator's
 * AllowedSchemes.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Properties;

namespace Obrotro.DeliveryServices.Admin.Presentation.Model
{
    /// <summary>
    /// Validates URLs
    /// </summary>
    public class UrlValidator : CoreUtilities.UrlValidator
    {
        /// <summary>
        /// Checks a URL to see whether it is valid
        /// </summary>
        /// <param name="urlToValidate"></param>
        /// <returns></returns>
        public UrlValidationResult Validate(string urlToValidate)
        {
            var validatorResult = base.Validate(urlToValidate);

            switch (validatorResult)
            {
                case CoreUtilities.UrlValidatorResultCode.NotWellFormed:
                    return UrlValidationResult.Invalid;
                case CoreUtilities.UrlValidatorResultCode.UserInfoNotAllowed:
                    return UrlValidationResult.UserInfoNotAllowed;
                case CoreUtilities.UrlValidatorResultCode.QueryStringNotAllowed:
                    return UrlValidationResult.QueryStringNotAllowed;
                case CoreUtilities.UrlValidatorResultCode.FragmentNotAllowed:
                    return UrlValidationResult.FragmentNotAllowed;
                case CoreUtilities.UrlValidatorResultCode.AlreadyInTheList:
                    // A new result is built on each call so the message names the URL that was
                    // entered.
                    return UrlValidationResult.AlreadyInTheList(urlToValidate);
                case CoreUtilities.UrlValidatorResultCode.PathNotAllowed:
                    return UrlValidationResult.PathNotAllowed;
                case CoreUtilities.UrlValidatorResultCode.InvalidScheme:
                    // The reason lists the base validator's AllowedSchemes rather than the default
                    // HTTP/HTTPS pair.
                    return UrlValidationResult.InvalidScheme(AllowedSchemes);
            }
            // Any code not matched above, including the base validator's success code, is reported
            // as Valid.
            return UrlValidationResult.Valid;

        }

    }
}
