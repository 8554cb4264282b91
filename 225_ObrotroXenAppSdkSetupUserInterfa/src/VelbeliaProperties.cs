/*
 * Gives typed access to the shared string dictionary registered under the name
 * VelbeliaPropertyStore. Flags are kept as "1" or "0", and writes go straight into that shared
 * dictionary. A missing required property throws, while a missing optional one reads as empty.
 */
using System.Collections.Generic;
using Obrotro.Velbelia.Common;
using Microsoft.Practices.Unity;

namespace Obrotro.XenApp.SdkSetup.UserInterface
{
    public class VelbeliaProperties
    {
        private IDictionary<string, string> propertyStore;

        public VelbeliaProperties(IUnityContainer container)
        {
            this.propertyStore = container.Resolve<IDictionary<string, string>>("VelbeliaPropertyStore");
        }

        public string EulaPath
        {
            get { return GetRequiredProperty("EulaPath"); }
        }

        public bool ScriptPolicyChangeRequired
        {
            get
            {
                var policyChangeRequired = GetOptionalProperty("PolicyChangeRequired");
                var policyChangeRequired32 = GetOptionalProperty("PolicyChangeRequired32");

                // Returns true if either key holds exactly "1". Missing keys read as empty, so
                // they count as false.
                return policyChangeRequired == "1" || policyChangeRequired32 == "1";
            }
        }

        public bool ScriptPolicyChangeAllowed
        {
            get { return GetOptionalProperty("PolicyChangeAllowed") == "1"; }
            set
            {
                // Stored as "1" or "0", so the getter reads it back unchanged.
                var val = value ? "1" : "0";
                SetProperty("PolicyChangeAllowed", val);
            }
        }

        private string GetOptionalProperty(string propertyName)
        {
            string propertyValue = string.Empty;
            // A missing key and an empty value both return an empty string, so callers cannot tell
            // them apart.
            if (this.propertyStore.TryGetValue(propertyName, out propertyValue))
            {
                return propertyValue;
            }
            return string.Empty;
        }

        private string GetRequiredProperty(string propertyName)
        {
            string propertyValue;
            if (!this.propertyStore.TryGetValue(propertyName, out propertyValue))
            {
                // The message names the missing key, for example "Missing property: 'EulaPath'".
                throw new VelbeliaException(string.Format("The configuration is invalid. Missing property: '{0}'", propertyName));
            }

            return propertyValue;
        }

        private void SetProperty(string propertyName, string propertyValue)
        {
            // The indexer adds the key or overwrites an existing value.
            this.propertyStore[propertyName] = propertyValue;
        }
    }
}
