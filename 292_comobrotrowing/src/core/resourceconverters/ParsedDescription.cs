/*
 * Immutable result of DescriptionParser: the description text with any keyword section removed,
 * plus the keywords and properties found there.
 */
using PublicAPI.coreapi;

namespace com.obrotro.wing.core.resourceconverters
{
    public class ParsedDescription
    {
        private readonly string cleanedDescription;
        private readonly string[] keywords;
        private readonly PropertyValues properties;

        /// <summary>
        /// Keywords and properties are null, not empty, when no marker was found or parsing failed.
        /// </summary>
        public ParsedDescription(string cleanedDescription, string[] keywords, PropertyValues properties)
        {
            this.cleanedDescription = cleanedDescription;
            this.keywords = keywords;
            this.properties = properties;
        }

        public string CleanedDescription
        {
            get { return cleanedDescription; }
        }

        public string[] Keywords
        {
            get { return keywords; }
        }

        public PropertyValues Properties
        {
            get { return properties; }
        }
    }
}
