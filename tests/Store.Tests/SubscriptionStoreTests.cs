/*
 * Runs the store against a live subscription store service and checks that subscribing to and
 * unsubscribing from a resource changes the status the store lists for it. The fixture starts the
 * service host and waits for its log to report the store endpoint. It then hands that endpoint to
 * the store site. Disposing the fixture closes the site first and the host after. Update posts a
 * subscription update document to the URL given by the resource's own subscription actions.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using Obrotro.DeliveryServices.DazzleResources.Contract;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Services.Tests;
using Xunit;

namespace Store.Tests
{
    /// <summary>
    /// The store with its subscription store service running: the service host (169) with the
    /// subscriptions store's configuration (179) under mono-service on loopback.
    /// </summary>
    public class SubscriptionStoreTests : StoreTestBase, IClassFixture<SubscriptionStoreTests.StoreWithSubscriptions>
    {
        public SubscriptionStoreTests(StoreWithSubscriptions store) : base(store)
        {
        }

        public sealed class StoreWithSubscriptions : StoreSite, IDisposable
        {
            private const string StorePath = "/Obrotro/SubscriptionsStore/Store";

            private readonly HostedService subscriptionStore;

            /// <summary>
            /// Start runs before the base constructor because the store site needs the host's
            /// endpoint as a constructor argument. The private overload then keeps the host for
            /// Dispose.
            /// </summary>
            public StoreWithSubscriptions() : this(Start())
            {
            }

            private StoreWithSubscriptions(HostedService host) : base(true, host.Endpoint(StorePath))
            {
                subscriptionStore = host;
            }

            /// <summary>
            /// new hides the base Dispose. The site is disposed before the subscription store it
            /// talks to.
            /// </summary>
            public new void Dispose()
            {
                base.Dispose();
                subscriptionStore.Dispose();
            }

            private static HostedService Start()
            {
                var host = new HostedService("Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.exe");
                // If the log never reports the endpoint as opened, the host is disposed here,
                // because no caller receives it. Its log goes into the exception message.
                if (!host.WaitForLog("SubscriptionsStore.log", "opened endpoint at: (" + host.Endpoint(StorePath) + ")"))
                {
                    string log = host.Log("SubscriptionsStore.log");
                    host.Dispose();
                    throw new InvalidOperationException("The subscription store did not start: " + log);
                }

                return host;
            }
        }

        [Fact]
        public void ResourceSubscribedIsListedAsSubscribedUntilUnsubscribed()
        {
            string alice = SignIn(@"EXAMPLE\alice");
            var notepad = List(alice).Resources.Single(r => r.GetTitle() == "Notepad");
            // A resource that was never subscribed may carry no status, so null counts as
            // unsubscribed.
            Assert.Equal(SubscriptionStatusDto.Unsubscribed, notepad.GetSubscriptionStatus() ?? SubscriptionStatusDto.Unsubscribed);

            Assert.Equal(HttpStatusCode.OK, Update(notepad, alice, "subscribe").StatusCode);
            var listed = List(alice);
            Assert.Equal(SubscriptionsStatusDto.Enabled, listed.GetSubscriptionsStatus());
            Assert.Equal(SubscriptionStatusDto.Subscribed, listed.Resources.Single(r => r.GetTitle() == "Notepad").GetSubscriptionStatus());

            Assert.Equal(HttpStatusCode.OK, Update(notepad, alice, "unsubscribe").StatusCode);
            Assert.NotEqual(SubscriptionStatusDto.Subscribed, List(alice).Resources.Single(r => r.GetTitle() == "Notepad").GetSubscriptionStatus());
        }

        private HttpResponseMessage Update(ResourceDto resource, string token, string updateType)
        {
            return Send(HttpMethod.Post, resource.GetSubscriptionActions().Url, token,
                "application/vnd.obrotro.subscriptionresult+xml", "application/vnd.obrotro.subscriptionupdate+xml",
                "<subscriptionupdate xmlns=\"http://obrotro.com/delivery-services/2-0/subscriptions\" updateType=\"" + updateType + "\" />");
        }
    }
}
