/*
 * Validates a configuration value given as a Uri or a string by handing its text to a UrlValidator
 * set up with the allowed schemes. The query and fragment permissions live on that inner
 * validator. Each failing result code maps to a ConfigurationErrorsException with its own message.
 */
using System;
using System.Configuration;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Configuration.Properties;

namespace Obrotro.DeliveryServices.Configuration.Helpers
{
    public class UriValidator : ConfigurationValidatorBase
    {
        readonly UrlValidator validator;

        public UriValidator(params String[] allowedSchemes)
        {
            validator = new UrlValidator { AllowedSchemes = allowedSchemes };
            // These defaults only apply when the validator is built directly.
            // UriValidatorAttribute overwrites all three flags with its own properties, which
            // default to false.
            AllowQuery = true; // Note that we delegate AllowQuery into the validator.
            AllowFragment = true;
            AllowMissing = false;
        }

        public Boolean AllowMissing { get; set; }

        public Boolean AllowQuery
        {
            get { return validator.AllowQueryString; }
            set { validator.AllowQueryString = value; }
        }

        public Boolean AllowFragment
        {
            get { return validator.AllowFragment; }
            set { validator.AllowFragment = value; }
        }

        public override Boolean CanValidate(Type type)
        {
            return (type == typeof(Uri)) || (type == typeof(String));
        }

        public override void Validate(Object value)
        {
            var input = value as String;
            var uri = value as Uri;

            // A null, an empty string, or a value that is neither a Uri nor a string counts as
            // missing. It is accepted silently when AllowMissing is set; otherwise it throws
            // ArgumentNullException rather than a configuration error.
            if ((uri == null) && (String.IsNullOrEmpty(input)))
            {
                if (AllowMissing)
                    return;

                throw new ArgumentNullException("value");
            }
            // For a Uri, the original text is validated rather than a normalized form.
            if (input == null)
                input = uri.OriginalString;

            var validationResult = validator.Validate(input);
            // Any result code not listed below, including success, falls through without throwing.
            switch (validationResult)
            {
                case UrlValidatorResultCode.NotWellFormed:
                    throw new ConfigurationErrorsException(string.Format(Resources.BadlyFormedUri, input));
                case UrlValidatorResultCode.InvalidScheme:
                    throw new ConfigurationErrorsException(string.Format(Resources.UnacceptableUriScheme, input));
                case UrlValidatorResultCode.QueryStringNotAllowed:
                    throw new ConfigurationErrorsException(string.Format(Resources.UriQueryStringDisallowedFormat, input));
                case UrlValidatorResultCode.FragmentNotAllowed:
                    throw new ConfigurationErrorsException(string.Format(Resources.UriFragmentDisallowedFormat, input));
            }
        }
    }
}
