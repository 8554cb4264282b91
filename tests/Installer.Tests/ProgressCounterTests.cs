using System.Collections.ObjectModel;
using Obrotro.Velbelia.Common;
using Xunit;

namespace Installer.Tests
{
    /// <summary>
    /// The installer's progress counters: a package's counter summed into its task's counter.
    /// </summary>
    public class ProgressCounterTests
    {
        [Fact]
        public void ChildThatChangesItsTotalCountsOnceInItsParent()
        {
            var child = new ProgressCounter();
            var parent = new ProgressCounter(new Collection<ProgressCounter> { child });

            child.SetProgress(50, 200);

            Assert.Equal(50, parent.Progress);
            Assert.Equal(200, parent.Total);
        }
    }
}
