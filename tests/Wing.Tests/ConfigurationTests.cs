/*
 * Feeds site settings as key/value pairs to the configuration parser and checks the farms it
 * builds. This includes their XML service connections, load balancing, bypass time and groups,
 * plus the exact messages the parser gives for bad settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.wi.config;
using com.obrotro.wing.config;
using ConfigurationException = com.obrotro.wi.config.ConfigurationException;
using Xunit;

namespace Wing.Tests
{
    public class ConfigurationTests
    {
        [Fact]
        public void TheSiteSettingsGiveTheFarmsAndHowTheirXmlServicesAreReached()
        {
            WIConfiguration site = ConfigurationParser.buildWIConfiguration(new Dictionary<string, string>
            {
                { "AUTHENTICATIONPOINT", "WebInterface" },
                { "POOLEDSOCKETS", "On" },
                { "SERVERCOMMUNICATIONATTEMPTS", "2" },
                { "FARM2", "xml3.example,Name:West,Transport:HTTPS,LoadBalance:Off,BypassDuration:10" },
                { "FARM1", "xml1.example:8080,xml2.example,Name:East,XMLPort:81" },
                { "RECOVERYFARM1", "xml9.example,Name:Spare" },
                { "FARM1GROUPS", "Europe" },
                { "FARM2GROUPS", "Europe,America" },
                { "RECOVERYFARM1GROUPS", "Europe" }
            });

            // Farms come out by number and then the recovery farm, even though FARM2 is listed
            // first in the dictionary.
            Assert.Equal(new[] { "East", "West", "Spare" }, site.MPSFarmConfigs.Select(f => f.Name));
            MPSFarmConfig east = site.MPSFarmConfigs[0], west = site.MPSFarmConfigs[1];
            // A port in the host entry overrides XMLPort, which applies only to hosts without one;
            // the transport defaults to HTTP.
            Assert.Equal(new[] { "HTTP://xml1.example(8080)", "HTTP://xml2.example(81)" }, east.Connections.Select(c => c.ToString()));
            // With HTTPS and no port given, 443 is used.
            Assert.Equal("HTTPS://xml3.example(443)", west.Connections.Single().ToString());
            // Load balancing stays on unless LoadBalance:Off is given.
            Assert.True(east.UseLoadBalancing);
            Assert.False(west.UseLoadBalancing);
            // BypassDuration is read in minutes, so 10 becomes ten minutes.
            Assert.Equal(TimeSpan.FromMinutes(10), west.FailedServerBypassDuration);
            Assert.True(site.MPSFarmConfigs[2].IsBackup);
            // Groups are keyed by farm name, not by setting number; West gets both groups from
            // FARM2GROUPS.
            Assert.Equal(new[] { "America", "Europe" }, site.FarmGroups["West"].OrderBy(g => g));
            // POOLEDSOCKETS On turns socket pooling on, and SERVERCOMMUNICATIONATTEMPTS becomes
            // the request limit count.
            Assert.True(site.GlobalConfig.SocketPooling);
            Assert.Equal(2, site.GlobalConfig.RequestLimitCount);
        }

        /// <summary>
        /// Each case pairs one faulty farm setting with its exact message: a farm without Name, a
        /// farm with only a Name, an unknown transport, a non-numeric port, farm number zero, and
        /// groups for a farm that does not exist.
        /// </summary>
        [Theory]
        [InlineData("FARM1", "xml1.example", "No farm name is configured.")]
        [InlineData("FARM1", "Name:East", "No XML service is configured.")]
        [InlineData("FARM1", "xml1.example,Name:East,Transport:FTP", "Invalid transport: FTP.")]
        [InlineData("FARM1", "xml1.example,Name:East,XMLPort:http", "Invalid service port: http.")]
        [InlineData("FARM0", "xml1.example,Name:East", "Invalid farm number.")]
        [InlineData("FARM7GROUPS", "Europe", "Setting FARM7GROUPS names groups that are not assigned to a farm.")]
        public void BadFarmSettingsAreRefused(string key, string value, string message)
        {
            // AUTHENTICATIONPOINT is set so that only the farm setting under test can be refused.
            var settings = new Dictionary<string, string> { { "AUTHENTICATIONPOINT", "WebInterface" }, { key, value } };

            var error = Assert.Throws<ConfigurationException>(() => ConfigurationParser.buildWIConfiguration(settings));

            Assert.Equal(message, error.Message);
        }

        [Fact]
        public void RoamingGroupsMustCoverEveryFarm()
        {
            // There are two farms but groups only for FARM1, so West has none and the settings are
            // refused.
            var settings = new Dictionary<string, string>
            {
                { "AUTHENTICATIONPOINT", "WebInterface" }, { "FARM1", "a,Name:East" }, { "FARM2", "b,Name:West" }, { "FARM1GROUPS", "Europe" }
            };

            Assert.Throws<ConfigurationException>(() => ConfigurationParser.buildWIConfiguration(settings));
        }
    }
}
