using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Obrotro.DeliveryServices.Admin.RoamingModel.Extensions;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.DTO
{
    ///<summary>
    /// Base class for all Access Gateway Specific DTO objects
    /// </summary>
    [DataContract]
    public class GatewayDTO : ICloneable
    {
        [DataMember(Name = "IsTicketing")]
        public bool IsTicketing { get; set; }
        [DataMember(Name = "DisplayName")]
        public string DisplayName { get; set; }
        [DataMember(Name = "GatewayVersion")]
        public AccessGateway GatewayVersion { get; set; }
        [DataMember(Name = "Version")]
        public AccessGatewayVersion Version { get; set; }
        [DataMember(Name = "Logon")]
        public LogonType Logon { get; set; }
        [DataMember(Name = "IsDefault")]
        public bool IsDefault { get; set; }
        [DataMember(Name = "StAUrl")]
        public string StAUrl { get; set; } // make it optional; if set it defines STA server multi-host
        [DataMember(Name = "StAValidationMode")]
        public string StAValidationMode { get; set; } // make it optional; if set, determines whether STA server URL(s) is mutual-host or redundant/failover
        [DataMember(Name = "pih")]
        public bool HasPassiveHeaders { get; set; } //only for V10.0 gateways
        [DataMember(Name = "Beacons")]
        public List<BeaconDTO> Beacons { get; set; }

        // The gateway as the roaming configuration keeps it and the console edits it.
        public string ID { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public bool Default { get; set; }
        public RewriteMode RWMode { get; set; }

        // The same settings under the names that the roaming configuration gives them.
        public AccessGateway Edition
        {
            get { return GatewayVersion; }
            set { GatewayVersion = value; }
        }

        public AccessGatewayVersion AccessGatewayVersion
        {
            get { return Version; }
            set { Version = value; }
        }

        public DeploymentMode DeploymentType { get; set; }

        public LogonType SmartCardFallback { get; set; }
        public string CallbackURL { get; set; }
        public bool SessionReliability { get; set; }
        public bool RequestTicketTwoSTA { get; set; }
        public string IPAddress { get; set; }
        public List<string> ClusterNodes { get; set; }
        public List<string> SilentAuthenticationURLs { get; set; }
        public List<string> SecureTicketAuthorityURLs { get; set; }


        /// <summary>
        /// Beacons is created on first use, and a null host is silently skipped. Returns this cast
        /// to T, which is null when this object is not a T.
        /// </summary>
        public T AddBeacon<T, TD>(TD host) where TD : BeaconDTO where T : GatewayDTO
        {
            if (Beacons == null)
            {
                Beacons = new List<BeaconDTO>();
            }

            if (host != null)
            {
                Beacons.Add(host);
            }

            return this as T;
        }

        /// <summary>
        /// T must have a public parameterless constructor, or Activator throws. A null host is
        /// still added.
        /// </summary>
        public T AddBeacon<T>(string host) where T : BeaconDTO
        {
            if (Beacons == null)
            {
                Beacons = new List<BeaconDTO>();
            }

            var newObject = (T)Activator.CreateInstance(typeof(T), new object[] { });
            newObject.Host = host;
            Beacons.Add(newObject);

            return newObject;
        }

        
        public GatewayDTO AddBeaconList(string[] beacons)
        {
            // A null or empty array leaves Beacons untouched, and it stays null if it was null
            // before.
            if (beacons.IsNotEmpty())
            {
                foreach (var beacon in beacons)
                {
                    AddBeacon<BeaconDTO>(beacon);
                }
            }

            return this;
        }

        /// <summary>
        /// A copy of the gateway with copies of its lists, so changing the copy leaves this one
        /// as it is.
        /// </summary>
        object ICloneable.Clone()
        {
            var copy = (GatewayDTO)MemberwiseClone();
            copy.Beacons = Beacons == null ? null : new List<BeaconDTO>(Beacons);
            copy.ClusterNodes = ClusterNodes == null ? null : new List<string>(ClusterNodes);
            copy.SilentAuthenticationURLs = SilentAuthenticationURLs == null ? null : new List<string>(SilentAuthenticationURLs);
            copy.SecureTicketAuthorityURLs = SecureTicketAuthorityURLs == null ? null : new List<string>(SecureTicketAuthorityURLs);
            return copy;
        }

        /// <summary>
        /// First host in the Beacon List is the gateway itself.
        /// </summary>
        /// <returns></returns>
        public string GetFqdnBeaconHost()


        {
            // Returns null when Beacons is null or empty, or when its first entry is null.
            return this.Beacons.IsNotNull() ? this.Beacons.FirstOrDefault()?.Host : null;
        }
    }


    public enum AccessGateway { Standard, Advanced, Enterprise }

    public enum LogonType
    {
        Domain, RSA, DomainAndRSA, SMS, None, GatewayKnows, SmartCard,

        // The console's own choices on its gateway pages: a prompt as smart card fallback, the
        // user's choice, no choice made yet, and a user name and password known to the gateway.
        Prompt, UserChoice, Undefined, UserNameAndPassword
    }

    public enum AccessGatewayVersion
    {
        Version10_0_69_4,
        Version9x,
        Version5x,
    }

    public enum DeploymentMode { Appliance, AccessController }



    [DataContract(Name = "PulseV5")]
    public class AGVersion5 : GatewayDTO
    {
        /// <summary>
        /// Version is fixed at 5x here, and the remaining members start at the No/NONE/null/false
        /// defaults.
        /// </summary>
        public AGVersion5()
        {
            Version = AccessGatewayVersion.Version5x;
            CancelCTAURL = null;
            EnableCredentialPassthrough = EnableNonDefault = false;
            GatewayType = TrustValueDto.No;
            VersionPolicy = RewriteMode.NONE;
            LoginMappingPath = null;
        }

        ///<summary>
        /// The rewrite mode that should be used for this XenApp Server.
        ///</summary>
        [DataMember(Name = "VersionPolicy")]
        public RewriteMode VersionPolicy { get; set; }

        ///<summary>
        /// Existing. When PIH header is present, should trust the headers. (Pass-through Authentication). 
        /// true if the Access Gateway has been set up to use pre-execution passive headers (PIH)
        ///</summary>
        [DataMember(Name = "EnableCredentialPassthrough")]
        public bool EnableCredentialPassthrough { get; set; }

        ///<summary>
        /// If true, GatewayType will be set to “Ask”.  When false, GatewayType=“No”.
        ///</summary>
        [DataMember(Name = "EnableNonDefault")]
        public bool EnableNonDefault { get; set; }

        /// <summary>
        /// This is the trust value for Access Gateways. 
        /// </summary>
        [DataMember(Name = "GatewayType")]
        public TrustValueDto GatewayType { get; set; }

        /// <summary>
        /// There is no SR rendering for this anymore.
        /// </summary>
        [DataMember(Name = "LoginMappingPath")]
        public string LoginMappingPath { get; set; }

        /// <summary>
        /// below are the attributes in the soaptoken that are used in pass-through authentication for AG 5.0. 
        /// correspond to the URL to use when canceling user sessions.
        /// </summary>
        [DataMember(Name = "CancelCTAURL")]
        public string CancelCTAURL { get; set; }
    }

    public enum RewriteMode { NONE, SG_RW, ENTCVPN_RW }

    public enum TrustValueDto { No, Yes, Ask }
}
