/*
 * Checks that an entry added to a log entry shows up among its children.
 */
using System.Linq;
using Obrotro.GroupPolicy.Utilities;
using ScriptingLib;
using Xunit;

namespace IcaPolicies.Tests
{
    public class ObrotroLogEntryTests
    {
        [Fact]
        public void ChildrenHoldsTheEntriesAdded()
        {
            var log = new ObrotroLogEntry();
            IGPFLogEntry child = log.AddEntry(GPFLogEntryType.gpfLogInformation, 0, "Save", "policy.gpf");

            Assert.Equal(1, log.Children.Count);
            // The child returned by AddEntry is the same object, not a copy.
            Assert.Same(child, log.Children.Cast<IGPFLogEntry>().Single());
        }
    }
}
