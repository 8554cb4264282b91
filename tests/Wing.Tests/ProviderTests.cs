/*
 * Checks one provider at a time against a StandInFarm. Each test builds the provider from its
 * factory over the farm's source, runs a query or launches Notepad through it, and asserts what
 * the provider adds: caching, proxy settings, bandwidth cuts, access preferences or file-type
 * launches. Wrap and Launch are the shared path, and every farm is disposed at the end of its
 * using block.
 */
using System.Collections.Generic;
using System.Linq;
using com.obrotro.wing;
using com.obrotro.wing.core;
using com.obrotro.wing.core.applyaccessprefs;
using com.obrotro.wing.core.bandwidthcontrolprovider;
using com.obrotro.wing.core.cachingprovider;
using com.obrotro.wing.core.clientproxyprovider;
using com.obrotro.wing.core.ftaprovider;
using com.obrotro.wing.facadesupport;
using com.obrotro.wing.types;
using InternalAPI.MPSSourceApi;
using Xunit;

namespace Wing.Tests
{
    /// <summary>
    /// Each provider wraps the farm's source as the provider chain does, through its factory.
    /// </summary>
    public class ProviderTests
    {
        [Fact]
        public void TheCachingProviderAnswersARepeatedQueryWithoutTheFarm()
        {
            using (var farm = new StandInFarm())
            {
                var context = new UserContext(StandInFarm.Alice());
                // CacheType Session is passed as a provider parameter, and both queries use the
                // same context, so anything the provider keeps for that context is there for the
                // second query.
                IProvider cache = Wrap(new CachingProviderFactory(), farm, new Dictionary<string, object> { { "CacheType", "Session" } });
                cache.findResources(StandInFarm.Applications, context);
                // The count is taken after the first query, so an equal count afterwards shows the
                // second query sent nothing to the farm and still returned both applications.
                int requests = farm.Server.RequestCount;

                QueryResult again = cache.findResources(StandInFarm.Applications, context);

                Assert.Equal(requests, farm.Server.RequestCount);
                Assert.Equal(2, again.Resources.Count);
            }
        }

        [Fact]
        public void TheClientProxyProviderGivesLaunchesTheConfiguredProxy()
        {
            using (var farm = new StandInFarm())
            {
                // The value lists a wildcard, the proxy type and host:port, and the assertions
                // expect SOCKS and the host proxy.example from it.
                var settings = new Dictionary<string, string> { { "CLIENTPROXY", "*,SOCKS,proxy.example:1080" } };
                var launch = Launch(new ClientProxyProviderFactory(), farm, new UserContext(StandInFarm.Alice()), settings);

                var proxy = (DirectProxySpecification)launch.NetworkProxy;
                Assert.Equal(ProxyType.SOCKS, proxy.ProxyType);
                Assert.Equal("proxy.example", proxy.Address.Host);
            }
        }

        [Fact]
        public void TheBandwidthControlProviderCutsAudioAndPrintingOnALowBandwidth()
        {
            using (var farm = new StandInFarm())
            {
                var context = new UserContext(StandInFarm.Alice());
                // The preference is set on the context before the launch, since that context is
                // the one handed to Launch.
                context.AccessPrefs.BandwidthProfile = BandwidthProfile.LOW;

                var launch = Launch(new BandwidthControlProviderFactory(), farm, context);

                Assert.Equal(AudioQuality.OFF, launch.AudioQuality);
                Assert.Equal(false, launch.ClientPrinterSpooling);
            }
        }

        [Fact]
        public void TheAccessPreferencesProviderAppliesTheUsersPreferences()
        {
            using (var farm = new StandInFarm())
            {
                var context = new UserContext(StandInFarm.Alice());
                context.AccessPrefs.ColorDepth = ColorDepth.COLOR_256;

                var launch = Launch(new ApplyAccessPrefsFactory(), farm, context);

                Assert.Equal(ColorDepth.COLOR_256, launch.ColorDepth);
            }
        }

        [Fact]
        public void TheFileTypeProviderLaunchesADocumentWithTheApplicationForItsExtension()
        {
            using (var farm = new StandInFarm())
            {
                var context = new UserContext(StandInFarm.Alice());
                // The query asks only for documents, and Single fails unless the farm publishes
                // exactly one. Its launch must reach the same server address that XmlClientTests
                // expects for the Notepad launch.
                var documents = new Query { Rules = { new QueryRule(AttributeName.RESOURCE_TYPE, QueryOperator.EQUALS, "Obrotro.MPS.Document") } };
                Resource report = Wrap(new FTAProviderFactory(), farm).findResources(documents, context).Resources.Single();

                var launch = (AppLaunchInfo)report.GetLaunch().Launch(new Dictionary<object, object>(), context, new AppLaunchParams(ClientType.ICA_30));

                Assert.Equal("192.0.2.11", ((ServiceAddress)launch.ServerAddress).Host);
            }
        }

        /// <summary>
        /// Builds a configuration that makes this farm Farm1, plus any extra site settings, then
        /// lets the factory wrap that farm's source. Null parameters or settings become empty
        /// dictionaries, so callers may leave them out.
        /// </summary>
        private static IProvider Wrap(ITransformerFactory factory, StandInFarm farm, Dictionary<string, object> parameters = null, Dictionary<string, string> settings = null)
        {
            var configuration = StandInFarm.Configuration(settings ?? new Dictionary<string, string>(), farm.Address);
            return factory.CreateTransformer(new Site(), StandInFarm.Source(configuration), configuration, parameters ?? new Dictionary<string, object>());
        }

        private static AppLaunchInfo Launch(ITransformerFactory factory, StandInFarm farm, UserContext context, Dictionary<string, string> settings = null)
        {
            // Single with a name filter throws unless exactly one resource is called Notepad, so a
            // missing or duplicated application fails the test here.
            Resource notepad = Wrap(factory, farm, null, settings).findResources(StandInFarm.Applications, context).Resources.Single(r => r.GetDisplayName() == "Notepad");
            // The launch gets an empty dictionary and ICA_30 client parameters, and its result is
            // cast to AppLaunchInfo.
            return (AppLaunchInfo)notepad.GetLaunch().Launch(new Dictionary<object, object>(), context, new AppLaunchParams(ClientType.ICA_30));
        }
    }
}
