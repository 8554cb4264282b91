using System;
using System.Collections.Generic;
using com.obrotro.wi.types;

namespace com.obrotro.wi.config.auth
{
    /// <summary>
    /// This class defines authentication over Novell Directory Server (NDS).
    /// </summary>
    public sealed class ExplicitNDSAuth : ExplicitAuth
    {
        private string treeName;
        private List<string> contextList = new List<string>();
        private List<string> serverList = new List<string>();
        private bool useLoadBalancing;

        /// <summary>
        /// Retrieves the name of the Novell tree.
        /// </summary>
        /// <returns> the name of the Novell tree</returns>
        public string getTreeName()
        {
            return treeName;
        }

        public void setTreeName(string t)
        {
            if (t == null)
            {
                // A null tree name is rejected, but the tree name starts as null until this is
                // called.
                throw new ArgumentException("Tree name cannot be null");
            }
            this.treeName = t;
        }

        /// <summary>
        /// Get a list of contexts.
        /// </summary>
        /// <returns> A list of contexts.</returns>
        public List<string> getContextList()
        {
            return contextList;
        }

        /// <summary>
        /// Checks if the specified context is a valid context.
        /// </summary>
        /// <param name="c"> the context whose validity needs to be checked. </param>
        /// <returns> <code>true</code> if the context is valid, else returns <code>false</code>. </returns>
        public bool isValidContext(string c)
        {
            if (c == null)
            {
                throw new ArgumentException("Cannot check for null context");
            }
            // Only one leading dot is removed, so ".ou.org" is checked as "ou.org" and as given. The
            // match is case-sensitive, unlike the domain checks.
            string given = c;
            if (c.StartsWith("."))
            {
                c = c.Substring(1);
            }
            return (contextList.Contains(c) || contextList.Contains(given));
        }

        /// <summary>
        /// Add the specified context.
        /// </summary>
        /// <param name="c"> the context to be added. </param>
        public void addContext(string c)
        {
            if (c == null)
            {
                throw new ArgumentException("Cannot add null context");
            }
            // Stored as given, with no dot removal and no duplicate check.
            contextList.Add(c);
        }

        public List<string> getServerList()
        {
            return serverList;
        }

        /// <summary>
        /// Add the specified load balancing server.
        /// </summary>
        /// <param name="server"> the server to be added. </param>
        public void addServer(string server)
        {
            if (server == null)
            {
                throw new ArgumentException("Cannot add null server");
            }
            // Order and duplicates are kept, and both count toward equality.
            serverList.Add(server);
        }

        /// <summary>
        /// Indicates if NDS authentication uses load balancing.
        /// </summary>
        public bool getUseLoadBalancing()
        {
            return useLoadBalancing;
        }

        /// <summary>
        /// Specifies that NDS authentication uses load balancing.
        /// </summary>
        public void setUseLoadBalancing(bool useLoadBalancing)
        {
            this.useLoadBalancing = useLoadBalancing;
        }

        public override bool Equals(object o)
        {
            ExplicitNDSAuth other = o as ExplicitNDSAuth;
            if (other == null)
            {
                return false;
            }
            if (!AreEqualWithNull(treeName, other.treeName))
            {
                return false;
            }
            // Contexts and servers must match in the same order to be equal.
            if (!AreListsEqualWithNull(contextList, other.contextList))
            {
                return false;
            }
            if (!AreListsEqualWithNull(serverList, other.serverList))
            {
                return false;
            }
            if (useLoadBalancing != other.useLoadBalancing)
            {
                return false;
            }
            return base.Equals(other);
        }

        /// <summary>
        /// The lists are hashed by their contents, in order.
        /// </summary>
        public override int GetHashCode()
        {
            int result = base.GetHashCode();
            if (treeName != null)
            {
                result ^= treeName.GetHashCode();
            }
            if (contextList != null)
            {
                result ^= ListHashCode(contextList);
            }
            if (serverList != null)
            {
                result ^= ListHashCode(serverList);
            }
            if (useLoadBalancing)
            {
                // The constant marks only the true case. False adds nothing.
                result ^= 0x7CA01EF8;
            }
            return result;
        }

        public override bool getDomainsRestricted()
        {
            throw new NotSupportedException("Domain restriction is not supported with NDS authentication");
        }

        public override void setDomainsRestricted(bool r)
        {
            throw new NotSupportedException("Domain restriction is not supported with NDS authentication");
        }

        public override List<string> getDomains()
        {
            throw new NotSupportedException("Domain restriction is not supported with NDS authentication");
        }

        public override void setDomains(List<string> value)
        {
            throw new NotSupportedException("Domain restriction is not supported with NDS authentication");
        }

        public override bool isValidDomain(string d)
        {
            throw new NotSupportedException("Domain restriction is not supported with NDS authentication");
        }

        public override void addDomain(string d)
        {
            throw new NotSupportedException("Domain restriction is not supported with NDS authentication");
        }

        public override List<string> getUPNSuffixes()
        {
            throw new NotSupportedException("UPN suffix restriction is not supported with NDS authentication");
        }

        public override void setUPNSuffixes(List<string> l)
        {
            throw new NotSupportedException("Domain restriction is not supported with NDS authentication");
        }

        public override bool isValidUPNSuffix(string s)
        {
            throw new NotSupportedException("UPN suffix restriction is not supported with NDS authentication");
        }

        public override void addUPNSuffix(string s)
        {
            throw new NotSupportedException("UPN suffix restriction is not supported with NDS authentication");
        }

        public override CredentialFormat getCredentialFormat()
        {
            throw new NotSupportedException("Credential format restriction is not supported with NDS authentication");
        }

        public override void setCredentialFormat(CredentialFormat format)
        {
            throw new NotSupportedException("Credential format restriction is not supported with NDS authentication");
        }
    }
}
