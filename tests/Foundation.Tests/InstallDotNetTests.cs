/*
 * Runs the install program under mono and expects it to finish within a minute with exit code 1,
 * its result away from the system it installs for.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Foundation.Tests
{
    public class InstallDotNetTests
    {
        [Fact]
        public void ProgramEndsWithExitCodeOneAwayFromWindowsServer2008R2()
        {
            var exe = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Obrotro.DeliveryServices.Install.DotNetOn2008R2.exe");
            using (var process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false }))
            {
                Assert.True(process.WaitForExit(60000));
                Assert.Equal(1, process.ExitCode);
            }
        }
    }
}
