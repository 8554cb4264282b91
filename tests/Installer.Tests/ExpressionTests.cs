using Obrotro.Velbelia.Common;
using Xunit;

namespace Installer.Tests
{
    /// <summary>
    /// Conditions of the installer's configuration, as the engine evaluates them.
    /// </summary>
    public class ExpressionTests
    {
        [Fact]
        public void VariableWithoutValueComparesAsUnequal()
        {
            // A $(var.Name) symbol has no value here.
            Assert.False(Expression.EvaluateCondition("$(var.Edition) = \"Standard\""));
            Assert.True(Expression.EvaluateCondition("$(var.Edition) &lt;&gt; \"Standard\""));
        }
    }
}
