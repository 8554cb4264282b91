/*
 * Holds the result of validating an access token together with password-expiry details.
 * DaysUntilPasswordExpiry starts at -1 and IsPasswordWarningRequired at false until a caller sets
 * them. ToString prints all three values.
 */
using com.obrotro.wing.types;

namespace com.obrotro.wing {
    public sealed class AccessTokenValidity {
        public AccessTokenValidity(AccessTokenValidationResult result) {
            ValidationResult = result;
            DaysUntilPasswordExpiry = -1;
        }

        public AccessTokenValidationResult ValidationResult { get; set; }

        public override string ToString()
        {
            return "result=" +ValidationResult +",showExpiryWarning=" +IsPasswordWarningRequired +",daysUntilExpiry=" +DaysUntilPasswordExpiry;
        }

        public int DaysUntilPasswordExpiry { get; set; }
        public bool IsPasswordWarningRequired { get; set; }
    }
}
