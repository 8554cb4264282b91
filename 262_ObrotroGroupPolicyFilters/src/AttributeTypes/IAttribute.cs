using System;
using ScriptingLib;

namespace Obrotro.GroupPolicy.Filters.AttributeTypes
{
    /// <summary>
    /// Interface for FDA Attribute wrapper since the FDA classes are sealed.
    /// 
    /// Defines two properties:
    ///     AttributeType - type of the attribute
    ///     AttributeName - Desktop Delivery Controller name of the attribute
    /// 
    /// Defines a method for setting the attribute's value.
    /// </summary>
    interface IAttribute
    {
        string AttributeType { get; }
        string AttributeName { get; }

        /// <summary>
        /// Writes this wrapper's value into the given attribute. AttributeType and AttributeName
        /// describe which attribute it is meant for.
        /// </summary>
        void SaveAttribute(IGPFAttribute attr);
    }
}
