/*
 * Checks two configuration-driven helpers. The first is a localiser factory built from a
 * localisation section that points at resx files written beside the configuration file. The second
 * is a URI validator's refusals. The localisation test writes a neutral and a French resource file
 * and loads a configuration that names their path under the MSG prefix. It then checks culture
 * fallback and what a missing key gives back.
 */
using System.Configuration;
using System.IO;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Localisation;
using Xunit;

namespace Foundation.Tests
{
    public class ConfigurationAndLocalisationTests
    {
        /// <summary>
        /// Writes a minimal resx with the usual resheaders and one data entry. The key and value go
        /// in unescaped, so they must not contain XML markup characters.
        /// </summary>
        private static void WriteResx(string path, string key, string value)
        {
            File.WriteAllText(path,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><root>" +
                "<resheader name=\"resmimetype\"><value>text/microsoft-resx</value></resheader>" +
                "<resheader name=\"version\"><value>2.0</value></resheader>" +
                "<resheader name=\"reader\"><value>System.Resources.ResXResourceReader, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089</value></resheader>" +
                "<resheader name=\"writer\"><value>System.Resources.ResXResourceWriter, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089</value></resheader>" +
                "<data name=\"" + key + "\" xml:space=\"preserve\"><value>" + value + "</value></data></root>");
        }

        [Fact]
        public void LocaliserFromConfigurationLooksUpTheUsersCultureThenTheDefault()
        {
            // The Strings folder is placed beside the app domain's configuration file, where the
            // test expects the relative resourcePath Strings/Messages to be found.
            var configDir = Path.GetDirectoryName(System.AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
            var folder = Directory.CreateDirectory(Path.Combine(configDir, "Strings")).FullName;
            WriteResx(Path.Combine(folder, "Messages.resx"), "Hello", "Hello {0}");
            WriteResx(Path.Combine(folder, "Messages.fr.resx"), "Hello", "Bonjour {0}");
            TestConfiguration.Load("localisation",
                "<section name=\"localisation\" type=\"Obrotro.DeliveryServices.Localisation.LocalisationConfigSection, Obrotro.DeliveryServices.Localisation\"/>",
                "<localisation><resourceSets><add prefix=\"MSG\" resourcePath=\"Strings/Messages\"/></resourceSets></localisation>");

            var factory = new LocalisationConfigurationParser("localisation").CreateLocaliserFactory();

            // fr-FR falls back to the fr file, de has no file and gets the neutral text, and a
            // missing key comes back as the prefixed key itself.
            Assert.Equal("Bonjour Ann", factory.Create("fr-FR").GetString("MSG:Hello", "Ann"));
            Assert.Equal("Hello Ann", factory.Create("de").GetString("MSG:Hello", "Ann"));
            Assert.Equal("MSG:Missing", factory.Create("fr").GetString("MSG:Missing"));
        }

        [Fact]
        public void UriValidatorRefusesWhatTheConfigurationMayNotHold()
        {
            // Only https is allowed and queries are refused. A valid URI returns without throwing,
            // and each refusal, including the relative string store, throws
            // ConfigurationErrorsException.
            var validator = new UriValidator("https") { AllowQuery = false };

            validator.Validate("https://store.example/");
            Assert.Throws<ConfigurationErrorsException>(() => validator.Validate("http://store.example/"));
            Assert.Throws<ConfigurationErrorsException>(() => validator.Validate("https://store.example/?a=1"));
            Assert.Throws<ConfigurationErrorsException>(() => validator.Validate("store"));
        }
    }
}
