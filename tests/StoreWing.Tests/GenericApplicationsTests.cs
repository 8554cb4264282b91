/*
 * Writes a generic applications configuration to a temporary file, loads it as the process
 * configuration, and checks which configured applications the generic applications source offers.
 * The icon reader returns data for one image location only. As a result, of the three entries only
 * the enabled one with a readable icon remains. Dispose clears the configuration override and
 * deletes the file, so later tests do not read this configuration.
 */
using System;
using System.IO;
using System.Linq;
using com.obrotro.wing;
using com.obrotro.wing.core;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.GenericApplications;
using Obrotro.DeliveryServices.GenericApplications.Wing;
using Obrotro.DeliveryServices.ResourcesCommon.WingWeb.WingAdaptors;
using Xunit;

namespace StoreWing.Tests
{
    public class GenericApplicationsTests : IDisposable
    {
        private readonly string config = Path.GetTempFileName();

        private class IconReader : IImageReader
        {
            public IcoData ReadIcoData(string imageLocation)
            {
                // Only portal.ico yields icon data. Any other location gives null, which is what
                // leaves Mail out of the result.
                return imageLocation == "portal.ico" ? new IcoData(new byte[] { 0, 0, 1, 0 }) : null;
            }
        }

        public void Dispose()
        {
            ConfigurationUtil.OverrideConfiguration = null;
            File.Delete(config);
        }

        [Fact]
        public void EnabledApplicationsWithAnIconAreOfferedFromTheirConfiguration()
        {
            // The static constructor of Locator registers the logger and id generator in the
            // service locator before the source is built.
            Locator.Ensure();
            File.WriteAllText(config, @"<configuration><configSections><sectionGroup name='obrotro.deliveryservices'>
                <section name='genericApplications' type='Obrotro.DeliveryServices.GenericApplications.Configuration.GenericApplicationsSection, Obrotro.DeliveryServices.GenericApplications.Configuration' />
                </sectionGroup></configSections>
                <obrotro.deliveryservices><genericApplications>
                  <application name='Portal' clientType='web'><source enabled='true' resourceId='Generic.Portal' title='Portal' summary='The intranet' imageLocation='portal.ico' /></application>
                  <application name='Mail' clientType='web'><source enabled='true' resourceId='Generic.Mail' title='Mail' summary='No icon' imageLocation='missing.ico' /></application>
                  <application name='Old' clientType='web'><source enabled='false' resourceId='Generic.Old' title='Old' summary='Off' imageLocation='portal.ico' /></application>
                </genericApplications></obrotro.deliveryservices></configuration>");
            ConfigurationUtil.ReadConfigurationFromFile(config);

            var source = new GenericApplicationsSource(GenericApplicationsManager.GetConfiguration(), new IconReader());
            // The query is empty and the context has no sources. The result is expected to hold
            // only Portal, because Old is disabled and Mail has no icon.
            var resources = source.findResources(new Query(), new ServicesContextImpl(new ISource[0], null, null)).Resources;

            var portal = resources.Single();
            Assert.Equal("Portal", portal.GetDisplayName());
            Assert.NotNull(portal.GetFullIconData());
        }
    }
}
