namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Delegated.Server.Serializers
{
    /// <summary>
    /// Simple serializer interface--more could be added in the future
    /// </summary>
    public interface ISerializer
    {
        /// <summary>
        /// Convert supplied directory multi-value property into a string
        /// </summary>
        /// <param name="DirectoryProperty">The directory property to convert</param>
        /// <returns>The string representation of the property</returns>
        string PropertyToString(object DirectoryProperty);
    }
}
