/*
 * Builds property-store key names for a package's enabled flag, prerequisite flag and state, e.g.
 * IsEnabled("P1") gives "Packages.P1.IsEnabled". These keys share the Packages.{Id} prefix with
 * the property keys that BasicPackage writes.
 */
namespace Obrotro.Velbelia.Package
{
    using Obrotro.Velbelia.Common;

    /// <summary>
    /// Collection of keys uniquely identify the package.
    /// </summary>
    internal class PackagePropertyKeys
    {
        private const string IsEnabledKey = "Packages.{0}.IsEnabled";
        private const string IsPrerequisiteKey = "Packages.{0}.IsPrerequisite";
        private const string StateKey = "Packages.{0}.State";

        public static string IsEnabled(string id)
        {
            // Formats with the current culture; for a string id the result is the same in any
            // culture.
            return string.Format(IsEnabledKey, id);
        }

        public static string IsPrerequisite(string id)
        {
            return string.Format(IsPrerequisiteKey, id);
        }

        public static string State(string id)
        {
            return string.Format(StateKey, id);
        }
    }
}
