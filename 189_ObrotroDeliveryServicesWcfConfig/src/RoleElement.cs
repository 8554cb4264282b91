/*
 * Reads one role of an endpoint's configuration and turns it into an IRoleDefinition.
 * RoleDefinition builds a new role on each read from the name, the optional group SID and the
 * parsed thumbprint list, so edits to the element show up in the next definition.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.Security.Authorization.Abstractions;
using Obrotro.DeliveryServices.Security.Authorization.Interfaces;

namespace Obrotro.DeliveryServices.Wcf.Configuration
{
    /// <summary>
    /// A role that may call an endpoint: &lt;add name="read" windowsGroupSid="S-1-…"
    /// thumbprints="AB…,CD…"/&gt;. Windows authentication checks the group, certificate
    /// authentication the thumbprints.
    /// </summary>
    public class RoleElement : ConfigurationElement
    {
        private const string NamePropertyName = "name";

        /// <summary>
        /// Both optional attributes default to "", so an omitted one reads as an empty string
        /// rather than null, and the parsing below never sees null.
        /// </summary>
        private const string WindowsGroupSidPropertyName = "windowsGroupSid";

        private const string ThumbprintsPropertyName = "thumbprints";

        [ConfigurationProperty(NamePropertyName, IsRequired = true, IsKey = true)]
        public string Name
        {
            get { return (string)this[NamePropertyName]; }
            set { this[NamePropertyName] = value; }
        }

        [ConfigurationProperty(WindowsGroupSidPropertyName, IsRequired = false, DefaultValue = "")]
        public string WindowsGroupSid
        {
            get { return (string)this[WindowsGroupSidPropertyName]; }
            set { this[WindowsGroupSidPropertyName] = value; }
        }

        [ConfigurationProperty(ThumbprintsPropertyName, IsRequired = false, DefaultValue = "")]
        public string Thumbprints
        {
            get { return (string)this[ThumbprintsPropertyName]; }
            set { this[ThumbprintsPropertyName] = value; }
        }

        public IList<string> ThumbprintList
        {
            // Commas, semicolons and spaces all separate thumbprints, and empty pieces are
            // dropped. "AB12, CD34;;" gives ["AB12", "CD34"], and an empty attribute gives an
            // empty list.
            get { return Thumbprints.Split(new[] { ',', ';', ' ' }, System.StringSplitOptions.RemoveEmptyEntries).ToList(); }
        }

        public IRoleDefinition RoleDefinition
        {
            get
            {
                var role = new RoleDefinitionBase { Name = Name };
                // An empty SID leaves the role's Windows group unset, so the default "" never
                // reaches SetWindowsGroupSid.
                if (!string.IsNullOrEmpty(WindowsGroupSid))
                {
                    role.SetWindowsGroupSid(WindowsGroupSid);
                }

                // Thumbprints are always passed, as an empty list when none are configured.
                role.SetThumbprintStrings(ThumbprintList);
                return role;
            }
        }
    }
}
