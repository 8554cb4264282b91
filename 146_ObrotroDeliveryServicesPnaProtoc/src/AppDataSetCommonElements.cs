/*
 * Groups a set of client cookies with a license type string so that instances can be compared by
 * value. The constructor copies the cookies into a set and computes the hash once from the
 * read-only fields. Equals first compares cached hashes, then the license strings, then the cookie
 * sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.wing.types;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources
{
    internal class AppDataSetCommonElements
    {
        private readonly HashSet<ClientCookie> cookies;
        private readonly String radeLicenseType;
        private readonly int hashCode;

        internal AppDataSetCommonElements(IEnumerable<ClientCookie> cookies, String radeLicenseType)
        {
            if (cookies == null)
            {
                throw new ArgumentNullException("cookies");
            }
            
            this.cookies = new HashSet<ClientCookie>(cookies);
            this.radeLicenseType = radeLicenseType;
            // Must run after both fields are assigned, because the hash reads them.
            this.hashCode = this.GenerateHashCode();
        }

        internal ClientCookie[] Cookies
        {
            get { return this.cookies.ToArray(); }
        }

        internal String RadeLicenseType
        {
            get { return this.radeLicenseType; }
        }

        public override bool Equals(object ob)
        {
            var other = ob as AppDataSetCommonElements;
            return other != null && 
                GetHashCode() == other.GetHashCode() && 
                Equals(this.radeLicenseType, other.radeLicenseType) &&
                this.cookies.Count == other.cookies.Count && (this.cookies.Count == 0 || this.cookies.SetEquals(other.cookies));
        }

        public override int GetHashCode()
        {
            return this.hashCode;
        }

        private int GenerateHashCode()
        {
            // XOR ignores order, matching set equality: cookies {a, b} and {b, a} both give 37 ^
            // ha ^ hb.
            int hc = this.cookies.Aggregate(37, (current, cookie) => current ^ cookie.GetHashCode());

            if (this.radeLicenseType != null)
            {
                hc ^= this.radeLicenseType.GetHashCode();
            }

            return hc;
        }
    }
}
