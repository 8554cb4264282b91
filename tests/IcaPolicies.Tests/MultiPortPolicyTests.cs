using Obrotro.ICAPolicies;
using Xunit;

namespace IcaPolicies.Tests
{
    /// <summary>
    /// The multi-port setting's text and its port and priority pairs.
    /// </summary>
    public class MultiPortPolicyTests
    {
        [Fact]
        public void ValueWithFewerPairsDropsThePortsSetEarlier()
        {
            var policy = new MultiPortPolicy { Value = "2599,0;2600,2;2601,3;" };

            policy.Value = "2599,0;";

            Assert.Equal("2599,0;", policy.Value);
        }
    }
}
