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
using com.obrotro.wing.facadesupport;
using com.obrotro.wing.types;
using FarmXmlService;

namespace Wing.Tests
{
    /// <summary>
    /// The stand-in farm on a free loopback port, with the site settings that name it, and a
    /// user's Context for the sources built from them.
    /// </summary>
    public sealed class StandInFarm : IDisposable
    {
        public static readonly string DataFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "farm.xml");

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

        /// <summary>
        /// The site's settings with Farm1 served by the given XML services ("host:port").
        /// </summary>
        public static Dictionary<string, string> Settings(params string[] xmlServices)
        {
            return new Dictionary<string, string>
            {
                { "AUTHENTICATIONPOINT", "WebInterface" },
                { "FARM1", string.Join(",", xmlServices) + ",Name:Farm1,BypassDuration:5" }
            };
        }

        public string Address
        {
            get { return "127.0.0.1:" + Server.Port; }
        }

        public com.obrotro.wing.config.Configuration Configuration(params string[] xmlServices)
        {
            WIConfiguration site = ConfigurationParser.buildWIConfiguration(Settings(xmlServices.Length == 0 ? new[] { Address } : xmlServices));
            return new com.obrotro.wing.config.Configuration { GlobalConfig = site.GlobalConfig, MPSFarmConfigs = site.MPSFarmConfigs };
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
