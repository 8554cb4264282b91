/*
 * Models one authentication protocol: how it is displayed, whether it is enabled, and which
 * features it depends on. Equality and hashing use only the name, the enabled flag, the dependency
 * list and the two feature IDs. The display flag, display order and protocol choice play no part
 * in them.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.Admin.Authentication.Model
{
    public class AuthenticationProtocol
    {
        #region Properties

        public bool Display { get; set; }
        public string DisplayName { get; set; }
        public int DisplayOrder { get; set; }
        public string ProtocolChoice { get; set; }
        
        public bool Enabled { get; set; }
        public IList<string> Dependencies { get; set; }
        public string FeatureInstanceId { get; set; }
        public string FeatureClassId { get; set; }

        #endregion Properties

        #region Public Methods

		[Localizable(false)]
        public override string ToString()
        {
            return string.Format("{0}: is {1}enabled", DisplayName, Enabled ? "" : "not ");
        }

        public bool Equals(AuthenticationProtocol other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // The Dependencies list is compared through object.Equals. Two separate list instances
            // therefore match only if their type overrides Equals, and List<string> does not.
            return Equals(other.DisplayName, DisplayName) && Equals(other.Enabled, Enabled) && Equals(other.Dependencies, Dependencies) && Equals(other.FeatureClassId, FeatureClassId) && Equals(other.FeatureInstanceId, FeatureInstanceId);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // An exact type match is required, so a subclass instance never equals a base
            // instance.
            if (obj.GetType() != typeof (AuthenticationProtocol)) return false;
            return Equals((AuthenticationProtocol) obj);
        }

        public override int GetHashCode()
        {
            // Hashes the same five members Equals compares, so equal objects hash alike. Overflow
            // from the multiplications by 397 wraps silently.
            unchecked
            {
                int result = (DisplayName != null ? DisplayName.GetHashCode() : 0);
                result = (result*397) ^ Enabled.GetHashCode();
                result = (result*397) ^ (Dependencies != null ? Dependencies.GetHashCode() : 0);
                result = (result*397) ^ (FeatureClassId != null ? FeatureClassId.GetHashCode() : 0);
                result = (result*397) ^ (FeatureInstanceId != null ? FeatureInstanceId.GetHashCode() : 0);
                return result;
            }
        }

        #endregion Public Methods
    }
}
