using System.IO;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Security.Tests
{
    /// <summary>
    /// Writes a configuration file beside the test assembly and makes it the one that the
    /// configuration helpers read.
    /// </summary>
    internal static class TestConfiguration
    {
        public static string Load(string name, string sections, string content)
        {
            var path = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, name + ".config");
            File.WriteAllText(path, "<?xml version=\"1.0\"?><configuration><configSections>" + sections + "</configSections>" + content + "</configuration>");
            ConfigurationUtil.ReadConfigurationFromFile(path);
            return path;
        }
    }
}
