/*
 * Tests of the farm dialog's view model. One switches from SSL relay to a Services farm platform
 * and expects HTTPS with only HTTP and HTTPS offered; the other loads an AppController farm and
 * expects its transport and relay port to carry over.
 */
using System.Linq;
using Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs;
using Obrotro.DeliveryServices.Admin.Wing.Model;
using Xunit;

namespace AdminConsole.Tests
{
    /// <summary>
    /// The farm dialog's view model offering the transports that the chosen platform allows.
    /// </summary>
    public class FarmDialogTests
    {
        [Fact]
        public void APlatformThatCannotRelayDropsTheSslRelayAndFallsBackToHttps()
        {
            var dialog = new EditServerFarmViewModel(null);
            dialog.XmlServiceViewModel.SetTransportType(XmlServiceTransport.SslRelay);
            // Read before the platform changes, so the test can show the relay field was shown at
            // first and is hidden only after the switch.
            bool relayOfferedFirst = dialog.XmlServiceViewModel.ShowSSLRelayPortField;

            // This one assignment is all the test does before expecting SslRelay gone and Https
            // chosen.
            dialog.Platform = Platform.ForFarmType(FarmType.Services);

            Assert.True(relayOfferedFirst);
            Assert.Equal(XmlServiceTransport.Https, dialog.XmlServiceViewModel.TransportType.XmlServiceTransport);
            Assert.Equal(new[] { "HTTP", "HTTPS" },
                dialog.XmlServiceViewModel.TransportList.Select(transport => transport.Caption));
            Assert.False(dialog.XmlServiceViewModel.ShowSSLRelayPortField);
        }

        [Fact]
        public void AnEditedAppControllerFarmKeepsItsTransportAndRelayPort()
        {
            var farm = new FarmSettings { FarmName = "Controller", Platform = Platform.ForFarmType(FarmType.AppController), Port = "80", TransportType = XmlServiceTransport.Http, SSLRelayPort = "8443" };
            farm.Servers.Add("controller.example.test");
            var dialog = new EditServerFarmViewModel(null);
            // The assertions read transport and port from AppControllerViewModel, so assigning
            // Farm must copy them there.
            dialog.Farm = new FarmViewModel(farm);

            // What saving the dialog writes back for an AppController farm.
            Assert.Equal(XmlServiceTransport.Http, dialog.AppControllerViewModel.TransportType.XmlServiceTransport);
            Assert.Equal("8443", dialog.AppControllerViewModel.SSLRelayPort);
        }
    }
}
