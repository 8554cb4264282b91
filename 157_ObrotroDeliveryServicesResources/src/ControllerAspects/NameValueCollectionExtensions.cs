namespace Obrotro.DeliveryServices.ResourcesCommon.Web.ControllerAspects
{
    using System;
    using System.Collections.Specialized;
    using System.Linq;

    /// <summary>
    /// Extends the NameValueCollection class to enable interactions with case insenstive key values.
    /// 
    /// To be included in System.Collections.Specialized
    /// </summary>
    public static class NameValueCollectionExtensions
    {
        /// <summary>
        /// Returns a concatenation of case-insensitive key matches.
        /// </summary>
        /// <param name="collection">A collection of String values with case-sensitive keys that this name-value pair collection contains.</param>
        /// <param name="keyToFind">The string key of the entries to get.</param>
        /// <returns>
        /// A comma-separated list of all values associated with the case-insensitive search of keyToFind
        /// </returns>
        public static string GetCaseInsensitive(this NameValueCollection collection, string keyToFind)
        {
            if (keyToFind == null)
            {
                throw new ArgumentNullException("keyToFind");
            }

            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }

            // Every key that equals keyToFind ignoring case is kept, so "Host" and "HOST" both
            // match "host". A null key never matches because keyToFind is not null.
            var foundKeys = collection.AllKeys.Where(key => keyToFind.Equals(key, StringComparison.InvariantCultureIgnoreCase));

            // Values of all matching keys are joined with commas. No match gives an empty string,
            // never null.
            return string.Join(",", foundKeys.Select(foundKey => collection.Get(foundKey)).ToArray());
        }
    }
}
