namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Delegated.Server.Serializers
{
    using System.DirectoryServices;

    //This serializer converts an LDAP attribute that is known to be a string or a multi value attribute
    // containing a string, and converts it to a plain old string
    /// <summary>
    /// String serializer which converts any incoming PropertyValue collection to a simple string if possible
    /// </summary>
    public class StringSerializer : ISerializer
    {
        /// <summary>
        /// Gets a simple String representation of the supplied directory property
        /// </summary>
        /// <param name="directoryProperty">A PropertyValueCollection with first element containing a string</param>
        /// <returns>The converted string or null</returns>
        /// <inheritdoc />
        public string PropertyToString(object directoryProperty)
        {
            // Every unsupported input, including a multi-value collection whose value is not a
            // single string, yields null rather than an exception.
            if (directoryProperty == null)
            {
                return null;
            }

            if (!(directoryProperty is PropertyValueCollection))
            {
                return null;
            }

            var propValueCollection = (PropertyValueCollection)directoryProperty;
            // For a multi-valued attribute Value is an array rather than a string, so such
            // attributes return null.
            if (propValueCollection.Value != null && propValueCollection.Value is string)
            {
                return (string)propValueCollection.Value;
            }

            return null;
        }
    }
}
