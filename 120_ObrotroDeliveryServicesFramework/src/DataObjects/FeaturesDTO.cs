using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.Framework.Feature;

namespace Obrotro.DeliveryServices.Framework.FileBased.DataObjects
{
    /// <summary>
    /// DTO representing properties for a single feature installation
    /// </summary>
    [Serializable]
    public class FeatureInstanceDataDTO
    {
        /// <summary>
        /// Element name for the Name property - "name".
        /// </summary>
        public const string NameElement = "name";

        /// <summary>
        /// Element name for the Value property - "value".
        /// </summary>
        public const string ValueElement = "value";

        /// <summary>
        /// Same rule as FrameworkPropertyDTO: a name is always required once it is set.
        /// </summary>
        private string _name = string.Empty;

        /// <summary>
        /// Name of the items.
        /// </summary>
        [XmlElement(ElementName = NameElement, IsNullable = false)]
        public string Name { get { return _name; } set { if (string.IsNullOrEmpty(value)) {throw new ArgumentNullException();}
            // Empty names are rejected with ArgumentNullException, even for "".
            _name = value; } }
 
        /// <summary>
        /// Value of the item.
        /// </summary>
        [XmlElement(ElementName = ValueElement, IsNullable = false)]
        public string Value { get; set; }
    }

    /// <summary>
    /// DTO representing a single feature installation.
    /// </summary>
    [Serializable]
    public class FeatureInstanceDTO
    {
        /// <summary>
        /// Guid.Empty marks "not set". The setters below refuse it, so deserialized instances
        /// always carry real ids.
        /// </summary>
        private Guid _ID = Guid.Empty;
        private Guid _class = Guid.Empty;

        #region Elements and attribute names.

        /// <summary>
        /// Element name for the ID property - "id".
        /// </summary>
        public const string IDElement = "id";

        /// <summary>
        /// Element name for the ClassType property - "class".
        /// </summary>
        public const string ClassTypeElement = "class";

        /// <summary>
        /// Element name for the parent feature instance - "parent"
        /// </summary>
        public const string ParentInstanceElement = "parent";

        /// <summary>
        /// Element for a single data item - "item".
        /// </summary>
        public const string DataItemElement = "item";

        /// <summary>
        /// Element name for the Deployed property - "deployed".
        /// </summary>
        public const string DeployedItemElement = "deployed";

        /// <summary>
        /// Root element for additional dependencies - "dependencies"
        /// </summary>
        public const string DependenciesElement = "dependencies";

        /// <summary>
        /// Element for an additional dependency - "dependency"
        /// </summary>
        public const string DependencyElement = "dependency";


        /// <summary>
        /// Root element for instance data - "data".
        /// </summary>
        public const string DataElement = "data";

        /// <summary>
        /// Root element for read only instance data - "readOnlyData"
        /// </summary>
        public const string ReadOnlyDataElement = "readOnlyData";

        /// <summary>
        /// Parameter data on Instance - "parameterData"
        /// </summary>
        public const string ParameterDataElement = "parameterData";

        #endregion Elements and attribute names.


        #region Instance data

        /// <summary>
        /// The value of the "Tenant" item in the readonly data.
        /// </summary>
        [XmlIgnore]
        public Guid TenantId
        {
            // Recomputed on each call, with no caching, so edits to ReadOnlyData show up at once.
            get
            {
                // The first "Tenant" item wins if there are several. The name match is
                // case-sensitive.
                FeatureInstanceDataDTO item = ReadOnlyData.FirstOrDefault(p => p.Name == "Tenant");
                // new Guid throws FormatException on a malformed value and ArgumentNullException
                // on null.
                return item == null ? Guid.Empty : new Guid(item.Value);
            }
        }

        /// <summary>
        /// Instance-id.
        /// </summary>
        [XmlElement(ElementName = IDElement, IsNullable = false)]
        public Guid Id
        {
            get { return _ID; }

            set
            {
                // An empty id in the XML makes deserialization fail rather than leave the instance
                // without an id.
                if (value == Guid.Empty)
                {
                    throw new ArgumentOutOfRangeException("value");
                }

                _ID = value;
            }
        }

        /// <summary>
        /// Feature class of the instance.
        /// </summary>
        [XmlElement(ElementName = ClassTypeElement, IsNullable = false)]
        public Guid ClassType
        {
            get { return _class; }

            set
            {
                // An empty class type is refused in the same way as an empty id.
                if (value == Guid.Empty)
                {
                    throw new ArgumentOutOfRangeException("value");
                }

                _class = value;
            }
        }

        /// <summary>
        /// Parent asset-feature-instance of this asset-feature.
        /// </summary>
        [XmlElement(ElementName = ParentInstanceElement, IsNullable = false)]
        public Guid Parent { get; set; }
        
        /// <summary>
        /// FeatureDTO's persistent state.
        /// </summary>
        [XmlElement(ElementName = DeployedItemElement, IsNullable = false)]
        public bool Deployed { get; set; }

        /// <summary>
        /// Additional dependencies (elevation of association dependency)
        /// </summary>
        [XmlArrayItem(ElementName = DependencyElement)]
        [XmlArray(ElementName = DependenciesElement, IsNullable = true)]
        public List<FeatureDependency> AdditionalDependencies { get; set; }

        /// <summary>
        /// Instance data.
        /// </summary>
        [XmlArrayItem(ElementName = DataItemElement)]
        [XmlArray(ElementName = DataElement, IsNullable = true)]
        public List<FeatureInstanceDataDTO> Data { get; set; }

        /// <summary>
        /// Read only instance data.
        /// </summary>
        [XmlArray(ElementName = ReadOnlyDataElement, IsNullable = true)]
        [XmlArrayItem(ElementName = DataItemElement)] 
        public List<FeatureInstanceDataDTO> ReadOnlyData { get; set; }        
 
        /// <summary>
        /// Parameterization data that may have been passed during instance creation
        /// </summary>
        [XmlArray(ElementName = ParameterDataElement, IsNullable = true)]
        [XmlArrayItem(ElementName = DataItemElement)] 
        public List<FeatureInstanceDataDTO> ParameterData { get; set; }        
        #endregion Instance data
    }

    /// <summary>
    /// DTO representing feature details i.e. asset-features, asset-feature-instances and instance data.
    /// </summary>
    [Serializable]
    public class FeaturesDTO
    {
        #region Elements and attribute names.
       
        /// <summary>
        /// Root element for feature classes - "classes".
        /// </summary>
        public const string ClassesElement = "classes";

        /// <summary>
        /// Element for a feature class - "class".
        /// </summary>
        public const string ClassElement = "class";

        /// <summary>
        /// Root element for feature instances - "instances".
        /// </summary>
        public const string InstancesElement = "instances";

        /// <summary>
        /// Element for a feature instance - "instance".
        /// </summary>
        public const string InstanceElement = "instance";
 
        #endregion Elements and attribute names.

        #region Features
        /// <summary>
        /// Feature classes.
        /// </summary>
        [XmlArray(ElementName = ClassesElement, IsNullable = true)]
        [XmlArrayItem(ElementName = ClassElement)]
        public List<FeatureClass> FeatureClasses { get; set; }

        /// <summary>
        /// Feature instances.
        /// </summary>
        [XmlArrayItem(ElementName = InstanceElement)]
        [XmlArray(ElementName = InstancesElement, IsNullable = true)]
        public List<FeatureInstanceDTO> FeatureInstances { get; set; }
        #endregion Features
    }
}
