/*
 * Carries certificates as raw bytes, each with a list of account permission strings. They are
 * grouped under a host name together with a separate list of thumbprint strings.
 */
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.ConfigurationReplication.Contract
{
    public class CertificateInfo
    {
        public CertificateInfo()
        {
            AccountPermissions = new List<string>();
        }

        public byte[] Certificate { get; set; }

        public List<string> AccountPermissions { get; set; }
    }

    public class CertificatesInfo
    {
        public CertificatesInfo(string hostname)
        {
            Hostname = hostname;
            Certificates = new List<CertificateInfo>();
            AllStoreThumbprints = new List<string>();
        }

        /// <summary>
        /// Leaves Hostname and both lists null. Only the public constructor creates the empty
        /// lists.
        /// </summary>
        private CertificatesInfo()
        {
        }

        public List<CertificateInfo> Certificates { get; set; }

        public List<string> AllStoreThumbprints { get; set; }

        public string Hostname { get; set; }
    }
}
