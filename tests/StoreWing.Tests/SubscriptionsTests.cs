/*
 * Loads a copy of the service host's configuration as the process configuration, with store
 * locations moved into a temporary folder and a 30-minute repeating schedule added. The tests then
 * use the store and synchroniser settings parsed from it. One test opens two replicated
 * subscription managers side by side and checks which copy of a subscription wins when one is
 * merged into the other. The other test checks the delay until the next scheduled run. Dispose
 * clears the override and removes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.ReplicatedPersistentDictionary.Configuration;
using Obrotro.DeliveryServices.SubscriptionsStore.Configuration.Factories;
using Obrotro.DeliveryServices.SubscriptionsStore.Replication;
using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Configuration.Factories;
using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Helpers;
using Xunit;

namespace StoreWing.Tests
{
    /// <summary>
    /// The subscriptions store's manager (what the store, management and synchroniser services run
    /// on), with the dictionaries and schedule of the service host's configuration.
    /// </summary>
    public class SubscriptionsTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "subscriptions-" + Guid.NewGuid().ToString("N"));

        public SubscriptionsTests()
        {
            Locator.Ensure();
            Directory.CreateDirectory(folder);
            var config = Path.Combine(folder, "host.config");
            File.WriteAllText(config, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SubscriptionServicesHostTests.Exe + ".config"))
                .Replace("location=\"", "location=\"" + folder + "/")
                .Replace("<runSchedule />", "<runSchedule><add start=\"00:00:00\" repeatMinutes=\"30\" /></runSchedule>"));
            ConfigurationUtil.ReadConfigurationFromFile(config);
        }

        public void Dispose()
        {
            ConfigurationUtil.OverrideConfiguration = null;
            Directory.Delete(folder, true);
        }

        private static ReplicatedSubscriptionManager OpenStore(string name)
        {
            // Both managers take the Store dictionary's settings but append their own name to its
            // location. This keeps Local and Remote stored apart under the test folder.
            var store = new SubscriptionStoresSettingsConfigurationParser().CreateSubscriptionStoresSettings().DictionarySettings["Store"];
            var settings = new PersistentDictionarySettings { Location = store.Location + name, FlushInterval = store.FlushInterval, ReplicationSettings = store.ReplicationSettings };
            return new ReplicatedSubscriptionManager(name, settings);
        }

        private static SubscriptionProperties Properties(string key, string value)
        {
            // A single key with a single value is enough to tell the two copies apart.
            return new SubscriptionProperties(new Dictionary<string, List<string>> { { key, new List<string> { value } } });
        }

        [Fact]
        public void SynchronisedCopyKeepsTheNewerSubscription()
        {
            using (var local = OpenStore("Local"))
            using (var remote = OpenStore("Remote"))
            {
                var since = DateTime.UtcNow.AddMinutes(-1);
                local.AddSubscription("EXAMPLE\\alice", "Farm1.Notepad", "subscribed", Properties("Position", "local"));
                remote.AddSubscription("EXAMPLE\\alice", "Farm1.Notepad", "subscribed", Properties("Position", "remote"));
                // The remote copy's UpdatedDate is set a minute back, so when merged it is older
                // than the local record.
                var older = remote.GetSubscriptionsByKeys(new[] { "EXAMPLE\\alice::::Farm1.Notepad" }).Single();
                older.UpdatedDate = since;

                // An older copy from the other server group is ignored, a newer one replaces the local one.
                local.AddOrUpdateSubscription(older);
                // The local value survives, because the older remote copy does not replace it.
                Assert.Equal("local", local.GetSubscriptions("EXAMPLE\\alice").Single().Properties.ToDictionary()["Position"].Single());

                // The keys are read one per line. The first key is the remote subscription, which
                // was written after the since time.
                using (var changed = new StreamReader(remote.GetAllSubscriptionsKeysUpdatedSince(since)))
                {
                    var newer = remote.GetSubscriptionsByKeys(new[] { changed.ReadLine() }).Single();
                    local.AddOrUpdateSubscription(newer);
                }
                Assert.Equal("remote", local.GetSubscriptions("EXAMPLE\\alice").Single().Properties.ToDictionary()["Position"].Single());
            }
        }

        [Fact]
        public void SynchroniserRunsOnTheRepeatOfItsSchedule()
        {
            var settings = new SubscriptionsSynchroniserSettingsConfigurationParser().CreateSubscriptionsSynchroniserSettings();

            // The accepted range runs from one full 30-minute repeat to 11 seconds past it.
            var delay = Scheduling.CalculateTimeUntilNextRun(settings.RunSchedule, false, 10);

            Assert.InRange(delay, TimeSpan.FromMinutes(30), TimeSpan.FromMinutes(30).Add(TimeSpan.FromSeconds(11)));
        }
    }
}
