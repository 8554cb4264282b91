/*
 * Identifies an IIS site or application by id and virtual path. Equality and hashing use only
 * those two fields, so the friendly and site names do not affect them.
 */
using System;

namespace Obrotro.DeliveryServices.Admin.Utils.IIS
{
    public class IISSiteDetails
    {
        public string FriendlyName { get; set; }
        public long Id { get; set; }
        public string SiteName { get; set; }
        public string VirtualPath { get; set; }

        public bool Equals(IISSiteDetails other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return other.Id == Id && Equals(other.VirtualPath, VirtualPath);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Compares runtime types, so a DeliveryServicesWebApplication never equals a plain
            // IISSiteDetails with the same id and path.
            if (obj.GetType() != GetType()) return false;
            return Equals((IISSiteDetails)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // unchecked lets the multiplication wrap on overflow instead of throwing.
                return (Id.GetHashCode()*397) ^ (VirtualPath != null ? VirtualPath.GetHashCode() : 0);
            }
        }

        [System.ComponentModel.Localizable(false)]
        public override string ToString()
        {
            // For example "Portal (Id: 1, VirtualPath: /app)".
            return String.Format("{0} (Id: {1}, VirtualPath: {2})", FriendlyName, Id, VirtualPath);
        }
    }
}
