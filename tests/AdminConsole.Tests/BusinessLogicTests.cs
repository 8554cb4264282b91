/*
 * Each test hands ConsoleHost.Pwsh a script that the host wraps between its prologue and epilogue,
 * so the console's modules are already signed, the signer is trusted and $factory is set when the
 * script's first line runs. The script drives one business-logic class through that factory and
 * writes a single line, which the test compares with the expected text. Each call starts its own
 * pwsh process, but all tests of the class share one host and its temporary folder.
 */
using Xunit;

namespace AdminConsole.Tests
{
    /// <summary>
    /// The business-logic classes' jobs, each through the command runner and the console's signed
    /// modules in pwsh, over a framework installed in a temporary folder.
    /// </summary>
    public class BusinessLogicTests : IClassFixture<ConsoleHost>
    {
        /// <summary>
        /// xUnit gives this as a class fixture, made before the class's first test and disposed
        /// after its last.
        /// </summary>
        private readonly ConsoleHost host;

        public BusinessLogicTests(ConsoleHost host)
        {
            this.host = host;
        }

        [Fact]
        public void FrameworkKeepsTheConsoleModeAndEnabledState()
        {
            // The snap-in's names for the modes are the same modes: Winterpark is Full.
            string output = host.Pwsh(@"
$framework = [Obrotro.DeliveryServices.Admin.Framework.PowerShell.FrameworkBL]::new($factory)
$framework.SetAdminConsoleOperationMode('Winterpark')
$framework.SetAdminConsoleIsEnabled($false)
'{0} {1}' -f $framework.GetAdminConsoleOperationMode(), $framework.GetAdminConsoleIsEnabled()");

            // -f writes the mode by its name and the flag as a .NET bool, which gives Full and
            // False.
            Assert.Equal("Full False", output);
        }

        [Fact]
        public void UtilitiesKeepTheHostBaseUrlOfTheSite()
        {
            // The site counts as configured only between SetBaseHostUri and RemoveBaseHostUri, and
            // GetBaseHostUri hands the URL and the site number back through [ref] variables.
            string output = host.Pwsh(@"
$utilities = [Obrotro.DeliveryServices.Admin.Utils.PowerShell.UtilitiesBL]::new($factory)
$null = [Obrotro.DeliveryServices.Admin.Utils.PowerShell.UtilsPowerShellModule]::new($factory)
$before = $utilities.IsSiteConfigured()
$utilities.SetBaseHostUri('https://store.example.test/', 3)
$url = $null; $site = 0; $utilities.GetBaseHostUri([ref]$url, [ref]$site)
$configured = $utilities.IsSiteConfigured()
$utilities.RemoveBaseHostUri()
'{0} {1} {2} {3} {4}' -f $before, $url, $site, $configured, $utilities.IsSiteConfigured()");

            Assert.Equal("False https://store.example.test/ 3 True False", output);
        }

        [Fact]
        public void WindowsFeaturesAreAddedAndRemoved()
        {
            // The module object is made on the same factory before the first job runs, and $null =
            // drops it.
            string output = host.Pwsh(@"
$features = [Obrotro.DeliveryServices.Admin.Utils.PowerShell.WindowsFeatureBL]::new($factory)
$null = [Obrotro.DeliveryServices.Admin.Utils.PowerShell.UtilsPowerShellModule]::new($factory)
$added = $features.AddFeature('Web-Server')
$installed = $features.IsFeatureInstalled('Web-Server')
$removed = $features.RemoveFeature('Web-Server')
'{0} {1} {2} {3} {4}' -f $added.Success, $added.Restart, $installed, $removed.Success, $features.IsFeatureInstalled('Web-Server')");

            // Restart prints as No, and the feature is installed only between AddFeature and
            // RemoveFeature.
            Assert.Equal("True No True True False", output);
        }

        [Fact]
        public void AFailingCommandGivesTheRunnersError()
        {
            // Without the framework's registry values the framework cmdlet fails inside the module.
            string output = host.Pwsh(@"
Remove-Item -Recurse -Force ""$env:WINDOWS_REGISTRY_ROOT/SOFTWARE""
$framework = [Obrotro.DeliveryServices.Admin.Framework.PowerShell.FrameworkBL]::new($factory)
try { $framework.GetAdminConsoleOperationMode() } catch { $_.Exception.InnerException.GetType().Name + ': ' + $_.Exception.InnerException.Message }");

            // The call to the business-logic class wraps the runner's exception, so the script
            // reads InnerException for the type name and the message.
            Assert.Equal("PowerShellExecutionException: An error occurred while running a PowerShell command.", output);
        }

        [Fact]
        public void AModuleChangedAfterSigningStopsThePowerShellJobs()
        {
            // The runner checks the first registered module's signature before it runs anything.
            string output = host.Pwsh(@"
Add-Content ""$env:CONSOLE_FOLDER/Cmdlets/FrameworkModule.psm1"" '# changed after signing'
$framework = [Obrotro.DeliveryServices.Admin.Framework.PowerShell.FrameworkBL]::new($factory)
try { $framework.GetAdminConsoleOperationMode() } catch { $_.Exception.InnerException.Message }");

            // The prologue signed the modules before this script ran, so the appended line leaves
            // FrameworkModule.psm1 no longer matching its signature.
            Assert.Equal("Failed to set the process execution policy.", output);
        }
    }
}
