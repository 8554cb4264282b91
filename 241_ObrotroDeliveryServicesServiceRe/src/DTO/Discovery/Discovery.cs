/*
 * Maps two documents in the service record namespace for XmlSerializer: a Services root that lists
 * services, and a Discovery root that wraps the same list, held as servicesType, with store and
 * authentication end-points. Each service carries its identifier, name, localised descriptions,
 * address, gateways and beacon lists. Read-only Specified properties tell the serializer to leave
 * out lists that are null or empty. Constructors seed the version and default attributes, so
 * objects built in code and objects built by the serializer start from the same values.
 */
namespace Obrotro.DeliveryServices.ServiceRecords.Configuration.DTO.Discovery {
    using System;
    using System.Diagnostics;
    using System.Xml.Serialization;

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlRootAttribute("Services", Namespace="http://www.obrotro.com/ServiceRecord", IsNullable=false)]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace=Constants.ServiceRecordNamespace)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class Services
    {
        #region Fields and Properties

        /// <summary>
        /// Bound to xsi:schemaLocation on the Services element; the property has only a getter, so
        /// its value is fixed to the discovery schema location and nothing can assign it.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "schemaLocation", Namespace = "http://www.w3.org/2001/XMLSchema-instance")]
        public string xsiSchemaLocation
        {
            get { return (Constants.DiscoverySchemaLocation); }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Service")]
        public serviceListType[] Service { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "token")]
        public string version { get; set; }

        #endregion

        #region Constructors and Destructors

        /// <remarks/>
        public Services() {
            // version is an xs:token attribute; the serializer calls this constructor before it
            // reads, so a Services document without the attribute still ends up with 1.0.
            this.version = "1.0";
        }

        #endregion
    }
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Constants.ServiceRecordNamespace)]
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "Service", Namespace = Constants.ServiceRecordNamespace, IsNullable = false)]
    public partial class serviceListType
    {
        #region Properties

        /// <remarks/> 
        [System.Xml.Serialization.XmlElementAttribute("SRID")]
        public string SRID { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Name")]
        public string Name { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Description", IsNullable = false)]
        public localisedStringType[] LocalisedServiceDescriptions { get; set; }

        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool LocalisedServiceDescriptionsSpecified {
            // The serializer looks for a public member named after a property plus Specified. This
            // one is false when CollectionUtils.IsNullOrEmpty reports the array null or empty, and
            // then no LocalisedServiceDescriptions wrapper is written at all, not even an empty
            // one. Items appear as Description elements inside the wrapper.
            get { return !CoreUtilities.CollectionUtils.IsNullOrEmpty(LocalisedServiceDescriptions); }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Address")]
        public addressType Address { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Gateway", IsNullable = false)]
        public gatewayType[] Gateways { get; set; }

        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool GatewaysSpecified {
            // Same rule for the Gateways wrapper, whose items are Gateway elements.
            get { return !CoreUtilities.CollectionUtils.IsNullOrEmpty(Gateways); }
        }

        /// <remarks/>
        public beaconListType Beacons { get; set; }

        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool BeaconsSpecified {
            // Beacons is left out when it is null or when both of its lists are empty. For
            // example, Internal = {"a"} with External null gives true, and only the Internal
            // wrapper is written, because ExternalSpecified is false.
            get {
                return Beacons != null && (!CoreUtilities.CollectionUtils.IsNullOrEmpty(Beacons.Internal) ||
                                           !CoreUtilities.CollectionUtils.IsNullOrEmpty(Beacons.External));
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string type {
            // Written as an unqualified type attribute on the Service element, which is distinct
            // from xsi:type.
            get;
            set;
        }

        #endregion
    }
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Constants.ServiceRecordNamespace)]
    public partial class localisedStringType
    {
        #region Constructors and Destructors

        /// <remarks/>
        public localisedStringType() {
            // Sets lang to en, so a description built in code, or read without a lang attribute,
            // counts as English.
            this.lang = "en";
        }

        #endregion

        #region Properties
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "language"), System.ComponentModel.DefaultValueAttribute("en")]
        public string lang {
            // With DefaultValue en, the serializer omits the lang attribute whenever it equals en.
            // So Value Mail with lang en is written as a bare Description element with the text
            // Mail, and only other languages carry the attribute.
            get;
            set;
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value {
            // Maps to the element's own text content, not to a child element.
            get;
            set;
        }

        #endregion
    }
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Constants.ServiceRecordNamespace)]
    public partial class servicesType
    {
        #region Constructors and Destructors

        /// <remarks/>
        public servicesType()
        {
            // Has the same shape as Services but serves as the Services child of Discovery, so it
            // has no schemaLocation attribute; version starts at 1.0 the same way.
            this.version = "1.0";
        }

        #endregion

        #region Properties

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Service")]
        public serviceListType[] Service { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "token")]
        public string version { get; set; }

        #endregion
    }
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Constants.ServiceRecordNamespace)]
    public partial class beaconListType
    {
        #region Properties

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Beacon", IsNullable = false)]
        public string[] Internal { get; set; }

        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool InternalSpecified {
            // Internal and External each become a wrapper element of Beacon items, and each
            // wrapper is left out on its own when its array is null or empty.
            get { return !CoreUtilities.CollectionUtils.IsNullOrEmpty(Internal); }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Beacon", IsNullable = false)]
        public string[] External { get; set; }

        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool ExternalSpecified {
            get { return !CoreUtilities.CollectionUtils.IsNullOrEmpty(External); }
        }

        #endregion
    }
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Constants.ServiceRecordNamespace)]
    public partial class gatewayType
    {
        #region Constructors and Destructors

        /// <remarks/>
        public gatewayType() {
            // Matches DefaultValue false, so the Default attribute is written only for a gateway
            // set to true, and it reads as false when absent.
            this.Default = false;
        }

        #endregion

        #region Properties
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType = "anyURI")]
        public string Location {
            // Location is the only child element of Gateway; Name, Default, Edition, Auth and
            // RewriteMode are attributes on it.
            get;
            set;
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name {
            get;
            set;
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool Default {
            get;
            set;
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public editionType Edition {
            // Enum attributes are written by member name, such as Enterprise, not by number.
            // Edition, Auth and RewriteMode have no DefaultValue or Specified partner, so they are
            // written on every Gateway.
            get;
            set;
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public authType Auth {
            get;
            set;
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public rewriteModeType RewriteMode {
            get;
            set;
        }

        #endregion
    }
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace= Constants.ServiceRecordNamespace)]
    public partial class addressType
    {
        #region Properties

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string StoreType
        {
            // StoreType becomes an attribute, and Value becomes the text of the Address element.
            get;
            set;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value {
            get;
            set;
        }

        #endregion
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace=Constants.ServiceRecordNamespace)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace=Constants.ServiceRecordNamespace, IsNullable=false)]
    public partial class Discovery
    {
        #region Fields and Properties

        /// <summary>
        /// A public field, so the serializer writes it as xsi:schemaLocation on the Discovery
        /// element; reading a document that has the attribute replaces the initial discovery schema
        /// location.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "schemaLocation", Namespace = "http://www.w3.org/2001/XMLSchema-instance")]
        public string xsiSchemaLocation = Constants.DiscoverySchemaLocation;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("AuthEnd-point", DataType="anyURI")]
        public string AuthEndpoint { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("End-point", DataType="anyURI")]
        public string Endpoint { get; set; }

        /// <remarks/>
        public servicesType Services { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="token")]
        public string version { get; set; }

        #endregion

        #region Constructors and Destructors

        /// <remarks/>
        public Discovery() {
            // Gives version 1.0 to a Discovery built in code or read without a version attribute.
            this.version = "1.0";
        }

        #endregion
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Constants.ServiceRecordNamespace)]
    public enum authType
    {
        /// <remarks/>
        None=1,

        /// <remarks/>
        Domain,

        /// <remarks/>
        RSA,

        /// <remarks/>
        DomainAndRSA,

        /// <remarks/>
        SMS,

        /// <remarks/>
        SmartCard,

        /// <remarks/>
        GatewayKnows,

    }
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute( Namespace=Constants.ServiceRecordNamespace)]
    public enum editionType
    {
        /// <remarks/>
        Standard=1,

        /// <remarks/>
        Advanced,

        /// <remarks/>
        Enterprise,
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute( Namespace=Constants.ServiceRecordNamespace)]
    public enum rewriteModeType
    {
        /// <remarks/>
        NONE=1,

        /// <remarks/>
        SG_RW,

        /// <remarks/>
        ENTCVPN_RW,
    }
}
