/*
 * Tests that ClientIPFilter finds an address inside a wider range, whether the range filter is
 * built from parameters or from a property bag holding only FilterValue.
 */
using Obrotro.GroupPolicy.Filters;
using Obrotro.GroupPolicy.Utilities.Transactions;
using Xunit;

namespace Installer.Tests
{
    public class ClientIPFilterTests
    {
        [Fact]
        public void AddressOverlapsAWiderRangeAlsoOneRestoredFromItsValue()
        {
            var address = new ClientIPFilter(new TransactionalPropertyBag(), new OptionalStringParameters { FilterValue = "10.1.2.3" });
            Assert.True(address.Matches("10.0.0.0/8"));

            // A filter restored from storage holds only its value, as Deserialize leaves it.
            var stored = new TransactionalPropertyBag();
            stored.Set("FilterValue", "10.0.0.0/8");
            var restored = new ClientIPFilter(stored, new OptionalStringParameters());
            Assert.True(restored.Overlaps(address));
        }
    }
}
