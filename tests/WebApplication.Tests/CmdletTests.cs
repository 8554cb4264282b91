/*
 * Loads the installer modules into PowerShell through a test host and runs each deployment cmdlet.
 * Each one must stop at an argument or installation check and report a specific error id.
 */
using Framework.Tests;
using Xunit;

namespace WebApplication.Tests
{
    public class CmdletTests
    {
        /// <summary>
        /// Deploying a web application or the domain service needs Windows (IIS, Windows principals,
        /// services); in PowerShell 7 here the cmdlets run up to their own checks of the arguments
        /// and of the installation.
        /// </summary>
        [Fact]
        public void CmdletsRunInPowerShellAndReportWhatTheyCannotFind()
        {
            using (var host = new FrameworkHost())
            {
                // Cmdlets matching *-DS* run with errors and warnings silenced, so they record
                // errors instead of stopping. Show-Error clears $Error, runs the block, and prints
                // 'error:' followed by the fully qualified id of the most recent error.
                string output = host.Pwsh(@"
Import-Module ./Obrotro.DeliveryServices.WebApplication.Installer.dll
Import-Module ./Obrotro.DeliveryServices.DomainService.Installer.dll
$PSDefaultParameterValues = @{ '*-DS*:ErrorAction' = 'SilentlyContinue'; '*-DS*:WarningAction' = 'SilentlyContinue' }
function Show-Error($command) { $Error.Clear(); & $command | Out-Null; 'error:' + $Error[0].FullyQualifiedErrorId }
Show-Error { Add-DSWebApplication -SiteId 1 -VirtualPath 'no path' -UseDeliveryServicesAppPool }
Show-Error { Get-DSEndpoints -SiteId 1 -VirtualPath /app }
Show-Error { Add-DSDomainService -Folder '" + host.Root + @"/domain' }
Show-Error { Remove-DSDomainService -Confirm:$false }");

                // 'no path' is rejected as an argument out of range; only the part of the id
                // before the comma is checked, not the command name.
                Assert.Contains("error:System.Management.Automation.PSArgumentOutOfRangeException,", output);
                // No web application instance exists at site 1 /app, so the endpoints lookup finds
                // no feature instance.
                Assert.Contains("error:Obrotro.DeliveryServices.Framework.Feature.Exceptions.FeatureInstanceNotFoundException,Obrotro.DeliveryServices.WebApplication.Installer.Cmdlets.GetDSEndpointsCmdlet", output);
                // Adding the domain service cannot find its feature class, and removing it finds
                // no installed instance.
                Assert.Contains("error:Obrotro.DeliveryServices.Framework.Feature.Exceptions.FeatureClassNotFoundException,Obrotro.DeliveryServices.DomainService.Installer.CmdLets.AddDSDomainService", output);
                Assert.Contains("error:Obrotro.DeliveryServices.Framework.Feature.Exceptions.FeatureInstanceNotFoundException,Obrotro.DeliveryServices.DomainService.Installer.CmdLets.RemoveDSDomainService", output);
            }
        }
    }
}
