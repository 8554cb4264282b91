using System.Configuration;

namespace Obrotro.DeliveryServices.GenericApplications.Configuration
{
    /// <summary>
    /// Represents the source metadata of a generic application.
    /// </summary>
    public class GenericApplicationSourceElement : ConfigurationElement
    {
        #region Constants
        private const string EnabledAttributeName = "enabled";
        private const string ResourceIdAttributeName = "resourceId";
        private const string TitleAttributeName = "title";
        private const string SummaryAttributeName = "summary";
        private const string PropertiesElementName = "properties";
        private const string KeywordsElementName = "keywords";
        private const string ImageLocationAttributeName = "imageLocation";
        #endregion

        
        /// <summary>
        /// Gets or sets a bool value which determines whether the source is enabled.
        /// </summary>
        [ConfigurationProperty(EnabledAttributeName, IsRequired = true, DefaultValue = false)]
        public bool Enabled
        {
            // Must be present in the element; only an enabled source takes part in the resourceId
            // uniqueness check.
            get { return (bool)this[EnabledAttributeName]; }
            set { this[EnabledAttributeName] = value; }
        }

        /// <summary>
        /// Gets or sets the resource id.
        /// </summary>
        [StringValidator(MinLength = 1)]
        [ConfigurationProperty(ResourceIdAttributeName, IsRequired = true, DefaultValue = "_")]
        public string ResourceId
        {
            // The default must itself pass the MinLength = 1 validator, hence the one-character
            // default, and a loaded file must still supply the attribute. Ids are compared
            // case-sensitively with those of other enabled sources.
            get { return this[ResourceIdAttributeName] as string; }
            set { this[ResourceIdAttributeName] = value; }
        }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        [ConfigurationProperty(TitleAttributeName, IsRequired = true, DefaultValue = "")]
        public string Title
        {
            // Required, but an empty title passes because no validator is set.
            get { return this[TitleAttributeName] as string; }
            set { this[TitleAttributeName] = value; }
        }

        /// <summary>
        /// Gets or sets the summary.
        /// </summary>
        [ConfigurationProperty(SummaryAttributeName, IsRequired = true, DefaultValue = "")]
        public string Summary
        {
            get { return this[SummaryAttributeName] as string; }
            set { this[SummaryAttributeName] = value; }
        }

        /// <summary>
        /// Gets or sets the keywords.
        /// </summary>
        [ConfigurationProperty(KeywordsElementName, IsRequired = false)]
        public PropertyValueElementCollection Keywords
        {
            // Optional ordered list of value items, one per keyword.
            get { return this[KeywordsElementName] as PropertyValueElementCollection; }
            set { this[KeywordsElementName] = value; }
        }

        /// <summary>
        /// Gets or sets the mapping of property keys to their values.
        /// </summary>
        [ConfigurationProperty(PropertiesElementName, IsRequired = false)]
        public PropertyElementCollection PropertyValues
        {
            // Optional; ToDictionary turns it into key to value-list pairs.
            get { return this[PropertiesElementName] as PropertyElementCollection; }
            set { this[PropertiesElementName] = value; }
        }

        /// <summary>
        /// Gets or sets the image location.
        /// </summary>
        [ConfigurationProperty(ImageLocationAttributeName, IsRequired = true)]
        public string ImageLocation
        {
            // Required, with no default and no validator, so any string, even an empty one, is
            // accepted.
            get { return this[ImageLocationAttributeName] as string; }
            set { this[ImageLocationAttributeName] = value; }
        }

    }
}
