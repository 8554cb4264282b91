/*
 * Runs the feature extensions' business logic in pwsh through ConsoleHost, with the $factory that
 * the scripts pass to each business-logic class. Each test first installs a service with
 * Services.Install, which maps a virtual path to the service's configuration file. It then runs a
 * script that prints one line and compares that line, and where useful the configuration XML, with
 * the expected values. The fixture is shared by all the tests in the class, and the assembly runs
 * tests one at a time.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using AdminConsole.Tests;
using Xunit;

namespace AdminExtensions.Tests
{
    /// <summary>
    /// The feature extensions' business-logic jobs through the command runner and the console's
    /// signed modules in pwsh, over services that the framework records beside the console; each
    /// job's effect is read back from the service's configuration.
    /// </summary>
    public class BusinessLogicTests : IClassFixture<ConsoleHost>
    {
        /// <summary>
        /// Prepended to most scripts, this loads four console assemblies from CONSOLE_FOLDER.
        /// New-Site builds site details with Id 1, and its friendly name is the path trimmed of
        /// slashes: '/Obrotro/Authentication' gives 'Obrotro/Authentication'.
        /// </summary>
        private const string Types = @"
foreach ($assembly in 'RoamingModel', 'Authentication.Extensions.ExplicitCommonExtension', 'WebReceiver.PowerShell', 'Utils') {
    Add-Type -Path ""$env:CONSOLE_FOLDER/Obrotro.DeliveryServices.Admin.$assembly.dll"" }
function New-Site($path) { [Obrotro.DeliveryServices.Admin.Utils.IIS.IISSiteDetails]@{ Id = 1; VirtualPath = $path; FriendlyName = $path.Trim('/') } }
";

        /// <summary>
        /// xUnit builds one fixture for the class and hands it to each test's instance.
        /// </summary>
        private readonly ConsoleHost host;

        public BusinessLogicTests(ConsoleHost host)
        {
            this.host = host;
        }

        [Fact]
        public void BeaconsSetForTheRoamingServiceAreReadBack()
        {
            // The returned map is from virtual path to configuration file, which is read back on
            // the last line.
            IDictionary<string, string> sites = Services.Install(host, new[] { Services.Roaming, "/Roaming" });

            // The script sets two external beacons and one internal beacon, then prints the
            // external addresses joined by ', ' and the first internal address after ';'.
            string output = host.Pwsh(Types + @"
$roaming = [Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.RoamingBL]::new($factory)
$beacons = [System.Collections.Generic.List[Obrotro.DeliveryServices.Admin.RoamingModel.DTO.BeaconDTO]]::new()
'https://www.example.test/', 'https://gateway.example.test/' | ForEach-Object { $beacons.Add([Obrotro.DeliveryServices.Admin.RoamingModel.DTO.BeaconDTO]@{ Address = $_ }) }
$roaming.SetExternalBeacons($beacons)
$roaming.SetInternalBeacon([Obrotro.DeliveryServices.Admin.RoamingModel.DTO.BeaconDTO]@{ Address = 'https://server.example.test/' })
'{0}; {1}' -f (($roaming.GetBeacons('External') | ForEach-Object Address) -join ', '), $roaming.GetBeacons('Internal')[0].Address");

            Assert.Equal("https://www.example.test/, https://gateway.example.test/; https://server.example.test/", output);
            // Two external beacons and one internal beacon make three beacon elements in the file.
            Assert.Equal(3, XDocument.Load(sites["/Roaming"]).Descendants("beacon").Count());
        }

        [Fact]
        public void AGatewayIsAddedOnceAndASecondOfTheSameNameIsRefused()
        {
            Services.Install(host, new[] { Services.Roaming, "/Roaming" });

            // The second AddV10Gateway is inside try, so an exception prints 'refused' instead of
            // failing the script.
            string output = host.Pwsh(Types + @"
$roaming = [Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.RoamingBL]::new($factory)
$gateway = [Obrotro.DeliveryServices.Admin.RoamingModel.DTO.ExtendedGatewayDTO]@{ Name = 'Gateway'; Address = 'https://gateway.example.test/'; Default = $true
    Logon = 'Domain'; SmartCardFallback = 'None'; AccessGatewayVersion = 'Version10_0_69_4' }
$gateway.SecureTicketAuthorityURLs.Add('https://sta.example.test/scripts/ctxsta.dll')
$roaming.AddV10Gateway($gateway)
$refused = try { $roaming.AddV10Gateway($gateway); 'added twice' } catch { 'refused' }
$read = $roaming.GetGateways() | Select-Object -First 1
'{0}; {1}; {2}; {3}; {4}' -f $roaming.GetGateways().Count, $read.Name, $read.Address, ($read.SecureTicketAuthorityURLs -join ','), $refused");

            // The count of 1 shows that the refused second gateway was not stored.
            Assert.Equal("1; Gateway; https://gateway.example.test/; https://sta.example.test/scripts/ctxsta.dll; refused", output);
        }

        [Fact]
        public void TheDomainsAndPasswordOptionsOfExplicitAuthenticationAreKept()
        {
            IDictionary<string, string> sites = Services.Install(host, new[] { Services.Authentication, "/Obrotro/Authentication" });

            // BRANCH is both in the domain list and the default domain.
            string output = host.Pwsh(Types + @"
$explicit = [Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.BL.ExplicitCommonBL]::new($factory)
$site = New-Site '/Obrotro/Authentication'
$explicit.UpdateDomains($site, [System.Collections.Generic.List[string]]@('EXAMPLE', 'BRANCH'), 'BRANCH')
$options = [Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Models.PasswordOptions]@{ AllowUserToChangePassword = 'ExpiredOnly' }
$explicit.UpdatePasswordOptions($site, $options)
$model = $explicit.RefreshExplicitDataModel($site)
'{0}; {1}; {2}' -f ($model.Domains -join ', '), $model.DefaultDomain, $model.PasswordOptions.AllowUserToChangePassword");

            Assert.Equal("EXAMPLE, BRANCH; BRANCH; ExpiredOnly", output);
            // Single() requires exactly one explicitBL element in the configuration.
            XElement explicitSection = XDocument.Load(sites["/Obrotro/Authentication"]).Descendants("explicitBL").Single();
            // The script sets no expiry-warning option, yet the section holds "Never" after both
            // updates.
            Assert.Equal("Never", (string)explicitSection.Attribute("showPasswordExpiryWarning"));
        }

        [Fact]
        public void TheTrustedUrlsOfAppShortcutsAreAppendedAndRemoved()
        {
            Services.Install(host, new[] { Services.WebReceiver, "/Obrotro/StoreWeb" });

            // The first call adds the intranet URL and the second the portal URL; the script then
            // removes the intranet URL and prints what is left.
            string output = host.Pwsh(Types + @"
$web = [Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.WebReceiversBL]::new($factory)
$site = New-Site '/Obrotro/StoreWeb'
$web.SetAppShortcutsTrustedUrls($site, [System.Collections.Generic.List[string]]@('https://intranet.example.test/'), $false)
$web.SetAppShortcutsTrustedUrls($site, [System.Collections.Generic.List[string]]@('https://portal.example.test/'), $true)
$web.RemoveAppShortcutsTrustedUrls($site, [System.Collections.Generic.List[string]]@('https://intranet.example.test/'))
$web.GetAppShortcutsTrustedUrls($site) -join ', '");

            // Only the portal URL remains after the removal.
            Assert.Equal("https://portal.example.test/", output);
        }

        [Fact]
        public void ChoosingAnotherProtocolRetractsTheDeployedOneAndDeploysTheChosen()
        {
            // 015's own cmdlet, as the authentication module runs it when the protocols are updated. The
            // framework reads its feature packages from the install folder (a name it ends in '\\').
            Directory.CreateDirectory(Path.Combine(host.Root, "install", "FeaturePackages\\"));
            // This script imports the authentication module instead of Types. The packages and the
            // deployed method are pscustomobjects: ExplicitForms is deployed under $forms, and
            // IntegratedWindows under $windows is the required method.
            string output = host.Pwsh(@"
Import-Module ""$env:CONSOLE_FOLDER/Obrotro.DeliveryServices.Admin.Authentication.PowerShell.dll""
function New-Package($id, $choice) { [pscustomobject]@{ IsAuthPackage = $true; ProtocolChoice = $choice; DisplayNameKey = ''; Localizer = ''
    SelectedByDefault = $false; DisplayInConsole = $true; DisplayIndex = 0; Identifier = $id; Name = $choice; Location = ''; Version = '1.0'
    IsClassInstalled = $true; ParentFeatureId = ''; DirectDependencies = ''; IndirectDependencies = '' } }
$forms = '11111111-1111-1111-1111-111111111111'; $windows = '79cb0b71-0f5f-4319-9a91-3eb60d5a1bf7'
$deployed = [pscustomobject]@{ NameKey = ''; Localizer = ''; Choice = 'ExplicitForms'; DisplayInConsole = $true; Enabled = [psobject]$true
    Dependencies = @(); FeatureClass = $forms; InstanceId = [guid]::NewGuid().ToString(); DisplayOrder = 0 }
$update = Get-DSAuthPackagesUpdate -AvailablePackages (New-Package $forms 'ExplicitForms'), (New-Package $windows 'IntegratedWindows') `
    -RequiredMethods 'IntegratedWindows' -DeployedAuthMethods $deployed
'{0}; {1}; {2}' -f ($update.AuthFeaturesToRetract -join ','), ($update.AuthFeaturesToDeploy -join ','), $update.HavePackagesChanged");

            // $forms is retracted, $windows is deployed, and the package set is reported as
            // changed.
            Assert.Equal("11111111-1111-1111-1111-111111111111; 79cb0b71-0f5f-4319-9a91-3eb60d5a1bf7; True", output);
        }
    }
}
