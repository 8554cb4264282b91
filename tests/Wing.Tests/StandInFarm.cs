using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using com.obrotro.authentication.tokens;
using com.obrotro.wi.config;
using com.obrotro.wing;
using com.obrotro.wing.config;
using com.obrotro.wing.core;
using com.obrotro.wing.core.mpssourceimpl;
using com.obrotro.wing.facadesupport;
using com.obrotro.wing.types;
using Castle.MicroKernel.Registration;
using FarmXmlService;
using Obrotro.DeliveryServices.Logging;
using Obrotro.DeliveryServices.Logging.Common;
using Obrotro.DeliveryServices.Logging.Interfaces;
using Obrotro.DeliveryServices.WindsorServiceLocator;

namespace Wing.Tests
{
    /// <summary>
    /// The stand-in farm on a free loopback port, with the site settings that name it, and a
    /// user's Context for the sources built from them.
    /// </summary>
    public sealed class StandInFarm : IDisposable
    {
        public static readonly string DataFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "farm.xml");

        public static readonly Query Applications = new Query
        {
            Rules = { new QueryRule(AttributeName.RESOURCE_TYPE, QueryOperator.EQUALS, "Obrotro.MPS.Application") }
        };

        /// <summary>
        /// The events that the WING code logged, through the logger the store registers.
        /// </summary>
        public static readonly List<LogEvent> Events = new List<LogEvent>();

        static StandInFarm()
        {
            WindsorServiceLocatorInitializer.Locator.Container.Register(
                Component.For<ILogger>().Instance(new LoggerImpl(new[] { new EventList() }, TimeSpan.FromMinutes(1), 10)));
            WindsorServiceLocatorInitializer.Initialize();
        }

        private class EventList : ILogConsumer
        {
            public void LogMessageReceived(object sender, LogEvent e)
            {
                lock (Events)
                {
                    Events.Add(e);
                }
            }
        }

        public StandInFarm()
        {
            Server = new FarmServer(FreePort(), FarmData.Load(DataFile));
        }

        public FarmServer Server { get; private set; }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public string Address
        {
            get { return "127.0.0.1:" + Server.Port; }
        }

        /// <summary>
        /// The WING configuration that the site's settings give, with farm N (Farm1, Farm2, ...)
        /// served by the XML services ("host:port,...") of the Nth argument.
        /// </summary>
        public static com.obrotro.wing.config.Configuration Configuration(params string[] farms)
        {
            return Configuration(new Dictionary<string, string>(), farms);
        }

        public static com.obrotro.wing.config.Configuration Configuration(Dictionary<string, string> settings, params string[] farms)
        {
            settings["AUTHENTICATIONPOINT"] = "WebInterface";
            for (int i = 0; i < farms.Length; i++)
            {
                settings["FARM" + (i + 1)] = farms[i] + ",Name:Farm" + (i + 1) + ",BypassDuration:5";
            }
            WIConfiguration site = ConfigurationParser.buildWIConfiguration(settings);
            return new com.obrotro.wing.config.Configuration
            {
                GlobalConfig = site.GlobalConfig, MPSFarmConfigs = site.MPSFarmConfigs, ClientProxyPolicy = site.ClientProxyPolicy, DMZRoutingPolicy = site.DMZRoutingPolicy
            };
        }

        /// <summary>
        /// The source of farm N of the configuration, as the store's source factory builds it.
        /// </summary>
        public static ISource Source(com.obrotro.wing.config.Configuration configuration, int farm = 1)
        {
            return new MPSSourceImplFactory().createMPSSource(new Site(), configuration.MPSFarmConfigs[farm - 1], configuration, new Dictionary<string, object>());
        }

        public ISource Source()
        {
            return Source(Configuration(Address));
        }

        public static AccessToken Alice(string password = "alice-secret")
        {
            return new UserDomainPasswordCredentials("alice", "EXAMPLE", password);
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }
}
