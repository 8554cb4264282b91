using System.Collections.Generic;
using System.Management.Automation;
using Obrotro.Velbelia.PowerShell;
using Xunit;

namespace Setup.Tests
{
    /// <summary>
    /// The engine's reading of the objects that its PowerShell commands write.
    /// </summary>
    public class VelbeliaPSObjectTests
    {
        [Fact]
        public void PropertyWithoutValueReadsAsEmptyText()
        {
            // A feature install result whose exit code is not set.
            var result = new VelbeliaPSObject(new PSObject(new Dictionary<string, object> { { "Success", true }, { "ExitCode", null } }));

            Assert.Equal("True", result.Get("Success"));
            Assert.Equal("", result.Get("ExitCode"));
        }
    }
}
