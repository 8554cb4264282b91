using System;
using System.Collections.Generic;
using com.obrotro.wi.types;
using com.obrotro.wingmgmt.api.site;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;

namespace com.obrotro.wi.config.auth
{
    /// <summary>
    /// This is a Web Interface-specific auth point.
    /// </summary>
    public class WIAuthPoint : AuthPoint
    {
        private readonly Dictionary<WIAuthType, AuthMethod> enabledMethods = new Dictionary<WIAuthType, AuthMethod>();

        public WIAuthPoint(IEnumerable<AuthMethod> enabledAuthMethods)
        {
            foreach (var authMethod in enabledAuthMethods)
            {
                // A later method with the same WI type replaces an earlier one. A null sequence or
                // null element throws here.
                enableAuthMethod(authMethod);
            }
        }

        /// <summary>
        /// Retrieves a copy of all authentication methods that are enabled.
        /// This does not include non-WI authentication methods such as 
        /// Web Server authentication and ADFS PIN.
        /// </summary>
        /// <returns> All enabled authentication methods</returns>
        public HashSet<WIAuthType> getAllEnabledAuthMethods()
        {
            // A copy is returned, so changing the set does not enable or disable any method.
            return new HashSet<WIAuthType>(enabledMethods.Keys);
        }

        /// <summary>
        /// Get the AuthMethod object that stores properties specific to the given WIAuthType.
        /// </summary>
        public AuthMethod getAuthMethod(WIAuthType method)
        {
            // Returns null when the type is not enabled.
            return enabledMethods.GetOrDefault(method);
        }

        /// <summary>
        /// Determine whether a specific WIAuthType is enabled.
        /// </summary>
        public bool isAuthMethodEnabled(WIAuthType method)
        {
            return enabledMethods.ContainsKey(method);
        }

        private void enableAuthMethod(AuthMethod method)
        {
            var wit = method.getWIAuthType();
            enabledMethods[wit] = method;
        }

        public override bool HasIdentity
        {
            get
            {
                return false;
            }
        }
        public override bool IsFederated
        {
            get
            {
                return false;
            }
        }

        public override bool Equals(object o)
        {
            WIAuthPoint wip2 = o as WIAuthPoint;
            if (wip2 == null)
            {
                return false;
            }
            if (this == wip2)
            {
                return true;
            }

            return (base.Equals(wip2) && DictEquals(enabledMethods, wip2.enabledMethods));
        }

        private static bool DictEquals<K,V>(IDictionary<K, V> d1, IDictionary<K, V> d2)
        {
            if (d1 == null || d2 == null)
            {
                return (d1 == null && d2 == null);
            }
            // Equal counts plus every key of d1 matching in d2 means the two dictionaries are
            // equal.
            if (d1.Count != d2.Count)
            {
                return false;
            }
            //iterate over first dict. The second is guaranteed to be the same size
            foreach (K key in d1.Keys)
            {
                if (!(d2.ContainsKey(key) && object.Equals(d2[key], d1[key])))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Mixes in only the count, because equal dictionaries always have equal counts.
        /// Configurations with the same number of methods will collide.
        /// </summary>
        public override int GetHashCode()
        {
            int result = base.GetHashCode();
            result = 31 * result + ((enabledMethods == null) ? 0 : enabledMethods.Count);
            return result;
        }
    }
}
