/*
 * Registers one peer in a mesh and checks that resolving finds it for that mesh and for no other.
 * A replicated registration store with replication off goes into the Windsor service locator's
 * container as the default IRegistrationStore. The order is fixed: register the store, initialise
 * the locator, then create the Registrar and add the peer.
 */
using System;
using System.Collections.ObjectModel;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.PeerResolvers;
using Castle.MicroKernel.Registration;
using Obrotro.DeliveryServices.PeerResolutionService.Configuration.Abstractions;
using Obrotro.DeliveryServices.PeerResolutionService.Registration;
using Obrotro.DeliveryServices.PeerResolutionService.Registration.Data;
using Obrotro.DeliveryServices.PeerResolutionService.Registration.Data.Replication;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Xunit;

namespace Services.Tests
{
    public class PeerResolutionTests
    {
        [Fact]
        public void RegisteredPeerIsResolvedForItsMeshOnly()
        {
            var store = new ReplicatedRegistrationStore(new PeerResolverSettingsBase { ReplicationSettings = new ReplicationSettingsBase { Replicate = false } });
            // The name carries a new Guid, so each run registers under a name of its own;
            // IsDefault makes this the component chosen for IRegistrationStore.
            WindsorServiceLocatorInitializer.Locator.Container.Register(Component.For<IRegistrationStore>().Instance(store).Named("store-" + Guid.NewGuid()).IsDefault());
            WindsorServiceLocatorInitializer.Initialize();
            var registrar = new Registrar();
            var address = new PeerNodeAddress(new EndpointAddress("net.tcp://127.0.0.1:7001/peer"), new ReadOnlyCollection<IPAddress>(new[] { IPAddress.Loopback }));

            registrar.AddRegistration(new RegisterInfo(Guid.NewGuid(), "wallet-mesh", address), TimeSpan.FromMinutes(5));

            // The third argument is the most addresses to return; one peer is registered, so five
            // is enough.
            var resolved = registrar.Resolve(new ResolveInfo(Guid.NewGuid(), "wallet-mesh", 5));
            // Addresses are matched by endpoint URI.
            Assert.Contains(resolved.Addresses, found => found.EndpointAddress.Uri == address.EndpointAddress.Uri);
            // A mesh id with no registration gives an empty, non-null address list.
            Assert.Empty(registrar.Resolve(new ResolveInfo(Guid.NewGuid(), "other-mesh", 5)).Addresses);
        }
    }
}
