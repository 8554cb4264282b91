/*
 * Holds the explicit authentication settings read for one IIS site: the password options, the
 * allowed domains and the default domain. The constructor creates Domains empty and its setter is
 * private, so callers fill the existing list rather than replacing it.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Utils.IIS;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Models
{
    public class ExplicitCommonModel
    {
        public ExplicitCommonModel()
        {
            Domains = new List<string>();
        }

        public PasswordOptions PasswordOptions { get; set; }

        public IISSiteDetails IisSiteDetails { get; set; }

        public List<string> Domains { get; private set; }

        public string DefaultDomain { get; set; }

        public bool Equals(ExplicitCommonModel other)
        {
            if(ReferenceEquals(null, other))
            {
                return false;
            }

            if(ReferenceEquals(this, other))
            {
                return true;
            }

            // All four parts must match. Domains uses List's own Equals, which compares
            // references, not contents.
            return Equals(other.IisSiteDetails, IisSiteDetails)
                   && Equals(other.DefaultDomain, DefaultDomain)
                   && Equals(other.Domains, Domains)
                   && Equals(other.PasswordOptions, PasswordOptions);
        }

        public override bool Equals(object obj)
        {
            if(ReferenceEquals(null, obj))
            {
                return false;
            }

            if(ReferenceEquals(this, obj))
            {
                return true;
            }

            // An exact type check, so a derived instance never equals this model.
            return obj.GetType() == typeof (ExplicitCommonModel) && Equals((ExplicitCommonModel) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // unchecked lets the multiply-by-397 steps wrap on overflow instead of throwing.
                // Domains is set in the constructor and can't be reassigned from outside, so it
                // gets no null check.
                int result = (PasswordOptions != null ? PasswordOptions.GetHashCode() : 0);
                result = (result* 397) ^ (IisSiteDetails != null ? IisSiteDetails.GetHashCode() : 0);
                result = (result* 397) ^ (DefaultDomain != null ? DefaultDomain.GetHashCode() : 0);
                result = (result* 397) ^ (Domains.GetHashCode());
                return result;
            }
        }
    }
}
