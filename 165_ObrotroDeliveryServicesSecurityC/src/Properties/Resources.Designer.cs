using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Properties
{
    /// <summary>
    /// A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [DebuggerNonUserCode]
    internal class Resources
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        /// <summary>
        /// Gets the cached ResourceManager instance used by this class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new ResourceManager("Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Gets or sets the culture used for resource lookups.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        /// <summary>
        /// Gets the format of the message for a badly formed LDAP query configuration.
        /// </summary>
        internal static string LdapQueryIsNotWellFormedFormat
        {
            get
            {
                return ResourceManager.GetString("LdapQueryIsNotWellFormedFormat", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the format of the message for a serializer that cannot be created.
        /// </summary>
        internal static string UnableToCreateSerializerFormat
        {
            get
            {
                return ResourceManager.GetString("UnableToCreateSerializerFormat", resourceCulture);
            }
        }
    }
}
