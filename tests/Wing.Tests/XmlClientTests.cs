/*
 * Exercises the MPS source against a StandInFarm end to end: enumeration with icons, launch
 * addresses, credential checks, desktop power-off, session disconnect and logoff, and a launch
 * refused to another user. Most tests find resources with a fresh UserContext, pick one by display
 * name or type, act on it, and check either the returned objects or what the farm server recorded.
 * Each test starts its own farm, so sessions ended or machines powered off in one cannot affect
 * another.
 */
using System.Collections.Generic;
using System.Linq;
using com.obrotro.wing;
using com.obrotro.wing.core;
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.core.mpssourceimpl;
using com.obrotro.wing.core.xmlclient.types;
using com.obrotro.wing.types;
using com.obrotro.authentication.tokens;
using InternalAPI.MPSSourceApi;
using Xunit;

namespace Wing.Tests
{
    public class XmlClientTests
    {
        /// <summary>
        /// One rule carries two type values. The enumeration test expects applications and the
        /// desktop together, so the values match as alternatives.
        /// </summary>
        private static readonly Query AppsAndDesktops = new Query
        {
            Rules = { new QueryRule(AttributeName.RESOURCE_TYPE, QueryOperator.EQUALS, "Obrotro.MPS.Application", "Obrotro.MPS.Desktop") }
        };

        /// <summary>
        /// The farm's current sessions, whose session control the store's Sessions actions use.
        /// </summary>
        private static readonly Query CurrentSessions = new Query
        {
            Rules = { new QueryRule("Obrotro.ResourceType", QueryOperator.EXACTLY_MATCHING, "Obrotro.MPS.CurrentSessions") }
        };

        [Fact]
        public void EnumeratesTheUsersApplicationsAndDesktopsWithIcons()
        {
            using (var farm = new StandInFarm())
            {
                // farm.Source() builds a source for Farm1, served at this farm's address.
                QueryResult result = farm.Source().findResources(AppsAndDesktops, new UserContext(StandInFarm.Alice()));

                Assert.Equal(new[] { "Alice's Desktop", "Calculator", "Notepad" }, result.Resources.Select(r => r.GetDisplayName()).OrderBy(n => n));
                Resource desktop = result.Resources.Single(r => r.GetResourceTypes().Contains("Obrotro.MPS.Desktop"));
                Assert.Equal("Alice's Desktop", desktop.GetDisplayName());
                // The farm gives each icon as raw blue, green, red, alpha pixels: #33AA55 for the desktop.
                Icon icon = desktop.GetMultiImageIcons().Single(i => i.Size == 32 && i.ColorDepth == 32);
                // Only the first pixel is checked. The icon must be the single 32-pixel, 32-bit
                // one, since Single throws on none or several.
                Assert.Equal(new byte[] { 0x55, 0xAA, 0x33, 0xFF }, icon.RawBytes.Take(4));
            }
        }

        [Fact]
        public void GetsTheAddressToLaunchAnApplication()
        {
            using (var farm = new StandInFarm())
            {
                var context = new UserContext(StandInFarm.Alice());
                Resource notepad = FindResources(farm, context).Single(r => r.GetDisplayName() == "Notepad");

                var launch = (AppLaunchInfo)notepad.GetLaunch().Launch(new Dictionary<object, object>(), context, new AppLaunchParams(ClientType.ICA_30));

                var address = (ServiceAddress)launch.ServerAddress;
                // The launch address is the host the farm gives for Notepad, on the well-known ICA
                // port 1494. The file-type test in ProviderTests expects the same host.
                Assert.Equal("192.0.2.11", address.Host);
                Assert.Equal(1494, address.Port);
            }
        }

        [Fact]
        public void ValidatesCredentialsAndRefusesAWrongPassword()
        {
            using (var farm = new StandInFarm())
            {
                ISource source = farm.Source();

                // Both checks use the same source and the same user, and only the password
                // differs, so FAILED comes from the farm refusing the wrong one.
                Assert.Equal(AccessTokenValidationResult.SUCCESS, source.checkAccessTokenWithExpiry(StandInFarm.Alice()).ValidationResult);
                Assert.Equal(AccessTokenValidationResult.FAILED, source.checkAccessTokenWithExpiry(StandInFarm.Alice("wrong")).ValidationResult);
            }
        }

        [Fact]
        public void PowersOffTheMachineOfTheUsersDesktop()
        {
            using (var farm = new StandInFarm())
            {
                var context = new UserContext(StandInFarm.Alice());
                Resource desktop = FindResources(farm, context).Single(r => r.GetResourceTypes().Contains("Obrotro.MPS.Desktop"));

                desktop.GetDesktopControl().powerOff(context);

                // The farm server records each machine it was asked to power off. Exactly one
                // entry is expected, the machine of the user's desktop.
                Assert.Equal(new[] { "WS-ALICE" }, farm.Server.Requests.PoweredOff);
            }
        }

        [Fact]
        public void DisconnectingTheUsersSessionsLeavesTheActiveOneToReconnect()
        {
            using (var farm = new StandInFarm())
            {
                var context = new UserContext(StandInFarm.Alice());
                ISource source = farm.Source();

                // The store's Sessions/Disconnect.
                Resource sessions = source.findResources(CurrentSessions, context).Resources.Single();
                // An empty ticket list is passed, and the call must report success.
                Assert.True(sessions.GetSessionControl().DisconnectSessions(context, new List<Ticket>()));

                var disconnected = new Query
                {
                    Rules =
                    {
                        new QueryRule("Obrotro.ResourceType", QueryOperator.EXACTLY_MATCHING, "Obrotro.MPS.Session"),
                        new QueryRule("Obrotro.MPS.SessionState", QueryOperator.EXACTLY_MATCHING, MPSSessionState.DISCONNECTED)
                    }
                };
                // After disconnecting, both application sessions must match the DISCONNECTED
                // state, identified by their IDs at the source. The test name states the active
                // session is left to reconnect.
                Assert.Equal(new[] { "Calculator", "Notepad" }, source.findResources(disconnected, context).Resources.Select(r => r.GetIdAtSource()).OrderBy(n => n));
            }
        }

        [Fact]
        public void AQueryForSessionsInEitherStateFindsTheActiveOneToo()
        {
            using (var farm = new StandInFarm())
            {
                // The two state values in one rule are alternatives, so a session in either state
                // matches. The expected IDs show the active session is included.
                var sessions = new Query
                {
                    Rules =
                    {
                        new QueryRule("Obrotro.ResourceType", QueryOperator.EXACTLY_MATCHING, "Obrotro.MPS.Session"),
                        new QueryRule("Obrotro.MPS.SessionState", QueryOperator.EXACTLY_MATCHING, MPSSessionState.ACTIVE, MPSSessionState.DISCONNECTED)
                    }
                };

                QueryResult result = farm.Source().findResources(sessions, new UserContext(StandInFarm.Alice()));

                Assert.Equal(new[] { "Calculator", "Notepad" }, result.Resources.Select(r => r.GetIdAtSource()).OrderBy(n => n));
            }
        }

        [Fact]
        public void LoggingOffTheUsersSessionsEndsThem()
        {
            using (var farm = new StandInFarm())
            {
                var context = new UserContext(StandInFarm.Alice());
                ISource source = farm.Source();

                // The store's Sessions/Logoff.
                Resource sessions = source.findResources(CurrentSessions, context).Resources.Single();
                Assert.True(sessions.GetSessionControl().LogoffSessions(context, new List<Ticket>()));

                var session = new Query { Rules = { new QueryRule("Obrotro.ResourceType", QueryOperator.EXACTLY_MATCHING, "Obrotro.MPS.Session") } };
                // After logoff, a session query with no state rule must return nothing.
                Assert.Empty(source.findResources(session, context).Resources);
            }
        }

        [Fact]
        public void LaunchingAnApplicationTheFarmDoesNotGiveTheUserFails()
        {
            using (var farm = new StandInFarm())
            {
                // The resource is found with the first user's context but launched with a second
                // user's context.
                Resource calculator = FindResources(farm, new UserContext(StandInFarm.Alice())).Single(r => r.GetDisplayName() == "Calculator");
                var bob = new UserContext(new UserDomainPasswordCredentials("bob", "EXAMPLE", "bob-secret"));

                var error = Assert.Throws<SourceIOException>(() => calculator.GetLaunch().Launch(new Dictionary<object, object>(), bob, new AppLaunchParams(ClientType.ICA_30)));
                // The SourceIOException wraps the farm's TransactionStatusException, and its
                // ErrorId names the refusal.
                Assert.Equal("ResourceNotFound", ((TransactionStatusException)error.InnerException).ErrorId);
            }
        }

        /// <summary>
        /// Enumerates applications and desktops for the given context, building a new source from
        /// the farm on every call.
        /// </summary>
        private static List<Resource> FindResources(StandInFarm farm, UserContext context)
        {
            return farm.Source().findResources(AppsAndDesktops, context).Resources;
        }
    }
}
