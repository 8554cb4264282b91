/*
 * Holds one site's IIS details together with its password-required flag, and compares instances by
 * both values.
 */
using Obrotro.DeliveryServices.Admin.Utils.IIS;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.Model
{
    public class DataModel
    {
        public IISSiteDetails IisSiteDetails { get; set; }

        public bool PasswordRequired { get; set; }

        /// <summary>
        /// This overload does not override Object.Equals. It compares IisSiteDetails through the
        /// static Equals, so that type's own equality rules apply.
        /// </summary>
        public bool Equals(DataModel other)
        {
            if (ReferenceEquals(null, other))
                return false;
            if (ReferenceEquals(this, other))
                return true;
            return Equals(other.IisSiteDetails, IisSiteDetails) && Equals(other.PasswordRequired, PasswordRequired);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int result = (IisSiteDetails != null ? IisSiteDetails.GetHashCode() : 0);
                // Multiplying by the prime 397 spreads the first hash before the flag's hash is
                // mixed in. The unchecked block lets the product wrap instead of throwing.
                result = (result * 397) ^ PasswordRequired.GetHashCode();
                return result;
            }
        }
    }
}
