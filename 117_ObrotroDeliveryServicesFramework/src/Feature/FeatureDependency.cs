using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.Framework.Feature
{
    /// <summary>
    /// Represents a feature dependency
    /// </summary>
    [Serializable]
    public class FeatureDependency
    {
        /// <summary>
        /// Indicates the name of the attribute
        /// </summary>
        public const string IsDirectAttributeName = "isDirect";
        /// <summary>
        /// Indicates the name of the dependent id element
        /// </summary>
        public const string DependentIdElementName = "id";

        /// <summary>
        /// Gets or sets the dependent id of the feature
        /// </summary>
        [XmlElement(DependentIdElementName, IsNullable = false)]
        public Guid DependentId { get; set; }

        /// <summary>
        /// Gets or sets whether this dependency is a direct dependency.
        /// </summary>
        [XmlElement(IsDirectAttributeName, IsNullable = false)]
        public bool IsDirect { get; set; }
    }
}
