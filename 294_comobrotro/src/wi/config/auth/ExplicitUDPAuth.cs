using System;
using System.Collections.Generic;
using System.Linq;

namespace com.obrotro.wi.config.auth
{
    /// <summary>
    /// This class defines UDP authentication parameters on Web Interface (auth-point).
    /// </summary>
    public sealed class ExplicitUDPAuth : ExplicitAuth
    {
        private bool domainFieldHidden;
        /// <summary>
        /// This list is compared by Equals but is not used by GetHashCode.
        /// </summary>
        private List<string> domainSelection = new List<string>();

        /// <summary>
        /// Checks if the domain filed is hidden when the domain code
        /// is enabled.
        /// </summary>
        /// <returns> <code>true</code> if the domain field
        /// is hidden, else returns <code>false</code>. </returns>
        public bool getDomainFieldHidden()
        {
            return domainFieldHidden;
        }

        /// <summary>
        /// Hides the domain field when the domain code is enabled.
        /// </summary>
        /// <param name="h"> tells if the domain field should be hidden.</param>
        public void setDomainFieldHidden(bool h)
        {
            domainFieldHidden = h;
        }

        /// <summary>
        /// Returns the list of domains that a user can choose. </summary>
        /// <returns> List of domains from which user can choose domain.</returns>
        public List<string> getDomainSelection()
        {
            return domainSelection;
        }

        public void setDomainSelection(List<string> value)
        {
            if(value == null)
            {
                throw new ArgumentException("Cannot set null list of domains.");
            }
            this.domainSelection = value;
        }

        /// <summary>
        /// Add a domain in the list of domain which a user can choose.
        /// </summary>
        /// <param name="d"> Domain to be added.</param>
        public void addDomainSelection(string d)
        {
            if (d == null)
            {
                throw new ArgumentException("Cannot add null domain.");
            }
            // Duplicates are kept and order follows insertion.
            domainSelection.Add(d);
        }

        /// <summary>
        /// Checks if the object is same as the current object.
        /// </summary>
        public override bool Equals(object o)
        {
            ExplicitUDPAuth euda = o as ExplicitUDPAuth;
            if (euda == null)
            {
                return false;
            }

            if (domainFieldHidden != euda.domainFieldHidden)
            {
                return false;
            }

            if (!domainSelection.SequenceEqual(euda.domainSelection))
            {
                return false;
            }

            return base.Equals(euda);
        }

        public override int GetHashCode()
        {
            int result = base.GetHashCode();
            if (domainFieldHidden)
            {
                // Set only when the field is hidden. Equal objects still hash the same because
                // this flag is compared in Equals.
                result ^= 0x7AB510F2;
            }
            return result;
        }
    }
}
