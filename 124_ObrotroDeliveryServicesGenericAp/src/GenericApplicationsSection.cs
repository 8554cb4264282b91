using System.Configuration;

namespace Obrotro.DeliveryServices.GenericApplications.Configuration
{
    /// <summary>
    /// Represents the generic applications configuration section.
    /// </summary>
    public class GenericApplicationsSection : ConfigurationSection
    {   
        /// <summary>
        /// Marked as the default collection, so application items sit directly inside the section
        /// element with no wrapper.
        /// </summary>
        private const string ApplicationsElement = "";

        /// <summary>
        /// Gets or sets the list of applications metadata.
        /// </summary>
        [ConfigurationProperty(ApplicationsElement, IsRequired = false, IsDefaultCollection = true)]
        [ConfigurationValidator(typeof(GenericApplicationCollectionValidator))]
        public GenericApplicationCollection Applications
        {
            get { return this[ApplicationsElement] as GenericApplicationCollection; }
            set { this[ApplicationsElement] = value; }
        }


        /// <summary>
        /// Called after deserialization is completed; validates the applications collection.
        /// </summary>
        protected override void PostDeserialize()
        {
            // Validation runs after the base call so the whole collection has been read; a
            // duplicate throws ConfigurationErrorsException and the section fails to load.
            base.PostDeserialize();

            GenericApplicationCollectionValidator validator = new GenericApplicationCollectionValidator();
            validator.Validate(Applications);
        }
    }
}
