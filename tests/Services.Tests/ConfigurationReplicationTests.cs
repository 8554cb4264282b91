using System;
using Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy;
using Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy.Configuration.Abstractions;
using Obrotro.DeliveryServices.Framework.Abstractions;
using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;
using Xunit;

namespace Services.Tests
{
    public class ConfigurationReplicationTests
    {
        private const string Exe = "Obrotro.DeliveryServices.ConfigurationReplication.ServiceHost.exe";

        [Fact]
        public void ServiceStartsUnderMonoServiceAndAnswersItsVersion()
        {
            using (var service = new HostedService(Exe))
            {
                var endpoint = service.Endpoint("/Obrotro/ConfigurationReplication");
                Assert.True(service.WaitForLog("ConfigurationReplication.log", "opened its endpoint at: " + endpoint), service.Log("ConfigurationReplication.log"));

                var settings = new ConfigurationReplicationClientSettingsBase
                               {
                                   Endpoint = new ClientEndpointBase
                                              {
                                                  Uri = endpoint,
                                                  AuthenticationMode = AuthenticationMode.none,
                                                  PortSharingEnabled = false,
                                                  OpenTimeout = TimeSpan.FromSeconds(30),
                                                  CloseTimeout = TimeSpan.FromSeconds(10),
                                                  SendTimeout = TimeSpan.FromSeconds(30)
                                              }
                               };
                using (var proxy = new ConfigurationReplicationProxyWrapper(settings))
                {
                    Assert.Equal(FrameworkControllerBase.FrameworkVersion.ToString(), proxy.GetVersion());
                }
            }
        }
    }
}
