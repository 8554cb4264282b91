using System;
using System.Linq;
using Obrotro.WindowsInstaller;

namespace Obrotro.Velbelia.Package.WindowsInstaller.Implementations
{
    /// <summary>
    /// The database implementation of the <see cref="IDatabase" />.
    /// </summary>
    public class DatabaseImp : IDatabase
    {
        /// <summary>
        /// Defines the query to execute against the installer database to get a property value.
        /// </summary>
        private const string PropertyQuery = "SELECT `Value` FROM `Property` WHERE `Property` = '{0}'";

        /// <summary>
        /// Returns the value of a property from an MSI database.
        /// </summary>
        /// <param name="packagePath">The MSI package to parse.</param>
        /// <param name="propertyName">The property name.</param>
        /// <returns>The value for the property.</returns>
        public string GetProperty(string packagePath, string propertyName)
        {
            string result = string.Empty;
            // A name containing a quote is rejected because it would break the SQL literal built
            // from it below; the empty-string result is the same as when the property is missing.
            if (propertyName != null && propertyName.IndexOf('\'') >= 0)
            {
                return result;
            }
            // The database is opened read-only and closed by the using block even if the query
            // throws.
            using (Database msi = Database.Open(packagePath, DatabaseOpenMode.OpenRead))
            {
                string query = string.Format(DatabaseImp.PropertyQuery, propertyName);
                using (View view = msi.OpenView(query))
                {
                    // If several rows come back the last one wins; if none come back the empty
                    // default is returned.
                    foreach (Record record in view.Execute())
                    {
                        // Field indices on Windows Installer records start at 1, so 1 is the Value
                        // column.
                        result = record.GetStringValue(1, string.Empty);
                    }
                }
            }
            return result;
        }
    }
}
