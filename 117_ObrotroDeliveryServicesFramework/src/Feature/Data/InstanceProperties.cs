using System.Collections.Generic;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Framework.Feature.Data
{
    /// <summary>
    /// Class containing information about a Feature instance
    /// </summary>
    public class InstanceProperties
    {
        /// <summary>
        /// Constructor that creates an empty instance with nothing provided. Properties of this instance will not have a null value, at a minimum, they will be empty collections of their expected type.
        /// </summary>
        public InstanceProperties()
            : this(null, null)
        {

        }

        /// <summary>
        /// Constructor that allows the user to specify the properties of the instance. Those properties are set in the InstanceData collection.
        /// </summary>
        /// <param name="data">Dictionary of name value pairs that represent the properties of a particular instance.</param>
        public InstanceProperties(Dictionary<string, string> data)
            : this(data, null)
        {
        }

        /// <summary>
        /// Constructor that allows the user to specify the properties of the instance and the readonly properties for the instance.
        /// </summary>
        /// <param name="data">Dictionary of name value pairs that represent the properties of a particular instance.</param>
        /// <param name="readOnlyData">Properties that are read only in the instance.</param>
        public InstanceProperties(Dictionary<string, string> data, ReadOnlyDictionary<string, string> readOnlyData)
            : this(data, readOnlyData, null)
        {
        }

        /// <summary>
        /// Constructor that allows the user to specify the properties of the instance and the parameter data for the instance.
        /// </summary>
        /// <param name="data">Dictionary of name value pairs that represent the properties of a particular instance.</param>
        /// <param name="readOnlyData">Properties that are actually readonly in the instance.</param>
        /// <param name="parameterData">Properties that are to be treated as readonly, although the data properties may actually be writable.</param>
        public InstanceProperties(Dictionary<string, string> data, ReadOnlyDictionary<string, string> readOnlyData, ReadOnlyDictionary<string, string> parameterData)
        {
            // A null argument becomes an empty collection here, so callers can read InstanceData
            // without a null check. A dictionary that is passed in is stored as given, so later
            // changes through either reference are seen by both.
            InstanceData = data ?? new Dictionary<string, string>();
            // ReadOnlyDictionary comes from the CoreUtilities namespace, not from the framework
            // collections, and is built empty here with a parameterless constructor.
            ReadOnlyData = readOnlyData ?? new ReadOnlyDictionary<string, string>();
            // Parameters are kept apart from ReadOnlyData, so one key may appear in both with
            // different values. No merge or conflict check is done.
            ParameterData = parameterData ?? new ReadOnlyDictionary<string, string>();
        }

        /// <summary>
        /// Gets the FeatureInstance's properties.
        /// </summary>
        public Dictionary<string, string> InstanceData { get; protected set; }

        /// <summary>
        /// Gets the properties of the Instance which are read only.
        /// </summary>
        public ReadOnlyDictionary<string, string> ReadOnlyData { get; protected set; }

        /// <summary>
        /// Gets the parameters that were configured on this instance.
        /// </summary>
        public ReadOnlyDictionary<string, string> ParameterData { get; protected set; }
    }
}
