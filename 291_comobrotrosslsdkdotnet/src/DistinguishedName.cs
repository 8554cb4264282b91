using System;
using System.Security.Cryptography.X509Certificates;

namespace com.obrotro.sslsdk.dotnet
{
    /// <summary>
    /// Reads the names of an X.500 distinguished name: its common name and its printable form.
    /// </summary>
    class DistinguishedName
    {
        private X500DistinguishedName name;

        public DistinguishedName(X500DistinguishedName name)
        {
            this.name = name;
        }

        /// <summary>
        /// The value of the last CN in the name, or null when it has none.
        /// </summary>
        public string CommonName
        {
            get
            {
                string result = null;
                foreach (string part in name.Decode(X500DistinguishedNameFlags.UseNewLines).Split('\n'))
                {
                    string rdn = part.Trim();
                    if (rdn.StartsWith("CN=", StringComparison.OrdinalIgnoreCase))
                    {
                        result = rdn.Substring(3);
                    }
                }
                return result;
            }
        }

        public string PrintableName
        {
            get { return name.Name; }
        }
    }
}
