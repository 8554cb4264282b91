using System.Configuration;

namespace Obrotro.DeliveryServices.GenericApplications.Configuration
{
    /// <summary>
    /// Represents the transform settings of a generic application.
    /// </summary>
    public class GenericApplicationTransformElement : ConfigurationElement
    {
        private const string EnabledAttributeName = "enabled";
        private const string MarkerKeywordAttributeName = "markerKeyword";

        /// <summary>
        /// Gets or sets a bool value which determines whether the transform is enabled.
        /// </summary>
        [ConfigurationProperty(EnabledAttributeName, IsRequired = true, DefaultValue = false)]
        public bool Enabled
        {
            // Must be present; when false, the marker keyword is ignored by the duplicate check.
            get { return (bool)this[EnabledAttributeName]; }
            set { this[EnabledAttributeName] = value; }
        }


        /// <summary>
        /// Gets or sets the marker keyword.
        /// </summary>
        [ConfigurationProperty(MarkerKeywordAttributeName, IsRequired = true, DefaultValue = "_")]
        [StringValidator(MinLength = 1)]
        public string MarkerKeyword
        {
            // The one-character default lets the default pass the validator. Must be unique among
            // enabled transforms under case-sensitive string equality, so "A" and "a" do not
            // clash.
            get { return this[MarkerKeywordAttributeName] as string; }
            set { this[MarkerKeywordAttributeName] = value; }
        }
    }
}
