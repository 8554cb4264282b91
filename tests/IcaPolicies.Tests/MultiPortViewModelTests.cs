using Obrotro.ICAPolicies;
using Obrotro.ShadowPolicyUI;
using Xunit;

namespace IcaPolicies.Tests
{
    /// <summary>
    /// The multi-port edit view's model, opened on stored settings.
    /// </summary>
    public class MultiPortViewModelTests
    {
        [Fact]
        public void OpeningTheEditorKeepsTheStoredPriorities()
        {
            var policy = new MultiPortPolicy { Value = "2599,0;2600,3;2601,2;" };
            new MultiPortViewModel(policy);
            Assert.Equal("2599,0;2600,3;2601,2;", policy.Value);

            // Port 1's priority (1) is none of the options.
            policy.Value = "2599,1;";
            var viewModel = new MultiPortViewModel(policy);
            Assert.Null(viewModel.CGPPort1PrioritySelected);
        }
    }
}
