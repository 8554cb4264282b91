using com.obrotro.wing;
using Xunit;

namespace Wing.Tests
{
    public class ICAFileTests
    {
        [Fact]
        public void ALongCommandLineWithCharactersAcrossAChunkBoundaryReadsBackWhole()
        {
            // 223 ASCII bytes put the two bytes of the first "\u00e9" on both sides of the 224-byte chunk boundary.
            string commandLine = new string('a', 223) + "\u00e9t\u00e9 \u65e5\u672c";
            var ica = new ICAFile();

            ica.setLongCommandLine(commandLine);

            Assert.Equal(commandLine, ica.getLongCommandLine());
        }
    }
}
