/*
 * Loads SQL script templates embedded in this assembly and fills their String.Format placeholders.
 * The database script receives the database name, data file path and log file path as {0}, {1} and
 * {2}. The schema script receives only the database name, as {0}.
 */
using System;
using System.IO;
using System.Reflection;

namespace Obrotro.DeliveryServices.DazzleResources.Installer.ScriptTemplates
{
    public static class TemplateScriptsAccessor
    {
        private const string CreateDatabaseTemplateLocation = "Obrotro.DeliveryServices.DazzleResources.Installer.ScriptTemplates.CreateDatabaseTemplateScript.sql";
        private const string CreateSchemaTemplateLocation = "Obrotro.DeliveryServices.DazzleResources.Installer.ScriptTemplates.CreateSubscriptionSchemaTemplateScript.sql";

        public static string GetDatabaseCreationSql(string databaseName, string dataFilePath, string logFilePath)
        {
            // An empty name is rejected. Empty file paths are accepted, and only null paths throw.
            if (string.IsNullOrEmpty(databaseName))
            {
                throw new ArgumentOutOfRangeException("databaseName");
            }

            if (dataFilePath == null)
            {
                throw new ArgumentNullException("dataFilePath");
            }

            if (logFilePath == null)
            {
                throw new ArgumentNullException("logFilePath");
            }

            string script = GetResourceString(CreateDatabaseTemplateLocation);

            // Literal braces in a template must be doubled, or String.Format throws
            // FormatException.
            return String.Format(script, databaseName, dataFilePath, logFilePath);
        }

        public static string GetSchemaCreationSql(string databaseName)
        {
            if (string.IsNullOrEmpty(databaseName))
            {
                throw new ArgumentOutOfRangeException("databaseName");
            }

            string script = GetResourceString(CreateSchemaTemplateLocation);

            return String.Format(script, databaseName);
        }

        private static string GetResourceString(string location)
        {
            using (StreamReader reader = new StreamReader(GetResourceStream(location)))
            {
                return reader.ReadToEnd();
            }
        }

        private static Stream GetResourceStream(string location)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();

            // Returns null when the name matches no embedded resource, and the StreamReader
            // constructor then throws.
            return assembly.GetManifestResourceStream(location);
        }
    }
}
