// Stand-in: IIS configuration as Microsoft.Web.Administration names it (only the members the code
// calls). The state lives in one XML file, applicationHost.xml, in the folder that IIS_ROOT names.
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// A binding of a site: protocol and "address:port:host" binding information, and for https
    /// the certificate (hash and store).
    /// </summary>
    public class Binding : ConfigurationElement
    {
        internal Binding(XElement element)
            : base(element)
        {
        }

        public string Protocol
        {
            get { return Get("protocol", "http"); }
        }

        public string BindingInformation
        {
            get { return Get("bindingInformation", "*:80:"); }
        }

        public string Host
        {
            get { return BindingInformation.Split(':').Last(); }
        }

        public IPEndPoint EndPoint
        {
            get
            {
                string[] parts = BindingInformation.Split(':');
                string address = string.Join(":", parts.Take(parts.Length - 2));
                IPAddress ip = address == "*" || address.Length == 0 ? IPAddress.Any : IPAddress.Parse(address.Trim('[', ']'));
                return new IPEndPoint(ip, int.Parse(parts[parts.Length - 2], CultureInfo.InvariantCulture));
            }
        }

        public byte[] CertificateHash
        {
            get
            {
                string hash = Get("certificateHash", null);
                if (string.IsNullOrEmpty(hash))
                {
                    return null;
                }
                return Enumerable.Range(0, hash.Length / 2).Select(i => Convert.ToByte(hash.Substring(i * 2, 2), 16)).ToArray();
            }
        }

        public string CertificateStoreName
        {
            get { return Get("certificateStoreName", null); }
        }
    }
}
