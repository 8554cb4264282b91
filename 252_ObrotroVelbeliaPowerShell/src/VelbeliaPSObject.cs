using System.Management.Automation;
namespace Obrotro.Velbelia.PowerShell
{
    /// <summary>
    /// Provides access to the properties of a PSObject without the need to access _adapted and/or _immediateBaseObject directly.
    /// This class is useful for "unrolling" PSObject instances that are not being properly read.
    /// </summary>
    public class VelbeliaPSObject
    {
        /// <summary>
        /// Property lookups use the wrapped object's Properties collection on each call.
        /// </summary>
        PSObject _obj;

        /// <summary>
        /// Creates a new instance using the given PSObject.
        /// </summary>
        /// <param name="obj">The PSObject to create the class with.</param>
        public VelbeliaPSObject(PSObject obj)
        {
            _obj = obj;
        }


        /// <summary>
        /// Gets a property described by its name.
        /// </summary>
        /// <param name="propertyName">The name of the property to get.</param>
        /// <returns>The property object, or the default value if it is not found.</returns>
        public T Get<T>(string propertyName)
        {
            if (!string.IsNullOrEmpty(propertyName))
            {
                PSPropertyInfo info = _obj.Properties[propertyName];

                // The value must already be of type T; no conversion is attempted. If it is not,
                // default(T) is returned, for example false for bool.
                if (info != null && info.IsGettable && (info.Value is T))
                {
                    return (T)info.Value;
                }
            }

            // A null or empty name, a missing property and a type mismatch all end up here.
            return default(T);
        }


        /// <summary>
        /// Gets a property described by its name.
        /// </summary>
        /// <param name="propertyName">The name of the property to get.</param>
        /// <returns>The property value as a string, or an empty string if it is not found.</returns>
        public string Get(string propertyName)
        {
            if (!string.IsNullOrEmpty(propertyName))
            {
                PSPropertyInfo info = _obj.Properties[propertyName];

                if (info != null && info.IsGettable)
                {
                    // If a property exists but its value is null, "" is returned.
                    object value = info.Value;
                    return value != null ? value.ToString() : "";
                }
            }

            return "";
        }
    }
}
