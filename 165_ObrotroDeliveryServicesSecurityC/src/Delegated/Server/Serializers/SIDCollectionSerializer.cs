using System.Linq;
using System.Security.Principal;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Delegated.Server.Serializers
{
    /// <summary>
    /// Sample serializer to convert a multi-value AD property (e.g. SIDHistory) held in a directory PropertyValueCollection and create a string from it
    /// </summary>
    public class SIDCollectionSerializer : ISerializer
    {
        /// <summary>
        /// Converts a directory PropertyValueCollection into  a string representation
        /// </summary>
        /// <param name="DirectoryProperty">PropertyValueCollection to be converted</param>
        /// <returns>The converted string</returns>
        /// <inheritdoc />
        [System.ComponentModel.Localizable(false)]
        public string PropertyToString(object DirectoryProperty)
        {
            if (DirectoryProperty == null)
            {
                throw new System.ArgumentNullException("DirectoryProperty");
            }

            var strSidHistory = string.Empty;

            // Any value other than a PropertyValueCollection yields an empty string rather than
            // null.
            if (DirectoryProperty is System.DirectoryServices.PropertyValueCollection propertyValueCollection)
            {
                // Each value must be a byte array holding a binary security identifier; any other
                // value makes the cast or the SecurityIdentifier constructor throw. Two
                // identifiers give "S-1-5-21-1-2-3-500,S-1-5-21-1-2-3-501", with no comma before
                // the first.
                strSidHistory = Enumerable.Cast<byte[]>(propertyValueCollection)
                                .Select<byte[], SecurityIdentifier>(bytes => new SecurityIdentifier(bytes, 0))
                                .Aggregate(
                                    strSidHistory,
                                    (current, sid) => current + ($"{(current.Length > 0 ? "," : "")}{sid.Value}"));
            }
            return strSidHistory;
        }
    }
}
