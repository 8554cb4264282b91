/*
 * Runs one PowerShell script in a FrameworkHost. The script imports the installer modules,
 * registers feature classes through the Prelude helpers and adds a basic feature as a parent. It
 * then tries each Add cmdlet inside Show-Error and prints the instance count and the HTML5
 * module's command count. The script begins with IisStandIn's line, which sets IIS_ROOT after
 * writing the IIS manager settings under the host's registry folder. The asserts count error ids
 * in the combined output.
 */
using System.IO;
using System.Text.RegularExpressions;
using Framework.Tests;
using WebApplication.Tests;
using Xunit;

namespace Pna.Tests
{
    /// <summary>
    /// The installer cmdlets in PowerShell 7 against the framework's file-based controller and the
    /// IIS stand-in: the web features under a web application instance, the two web applications
    /// on a web site.
    /// </summary>
    public class CmdletTests
    {
        /// <summary>
        /// New-Class registers a FeatureClass with the controller, using a type id, parent id,
        /// factory type and directory; its template files come from Get-Folder. Get-Folder
        /// recursively builds a FolderDTO tree of names and returns an empty folder when the path
        /// does not exist. The default parameter values silence errors and warnings from *-DS* and
        /// *-Store* cmdlets, so failures are seen only through $Error. Show-Error clears $Error,
        /// runs the block, discards its output and emits one line starting with 'error:', then the
        /// id and message of $Error[0].
        /// </summary>
        private const string Prelude = @"
function New-Class($type, $parent, $factory, $directory) {
    $class = New-Object Obrotro.DeliveryServices.Framework.Feature.FeatureClass -Property @{
        Type = $type; ParentType = $parent; Name = 'Class' + $type; Version = '1.0.0.0'; LocalisationPath = 'loc'; TitleKey = 'title'; DescriptionKey = 'description'
        DirectoryPath = $directory
        TemplateFiles = Get-Folder (Join-Path $directory 'template') 'template'
        ClassDependencies = New-Object 'System.Collections.Generic.List[Obrotro.DeliveryServices.Framework.Feature.FeatureDependency]'
        InstanceFactoryType = $factory }
    (Get-DSFrameworkController).AddClass($class)
}
function Get-Folder($path, $name) {
    $folder = New-Object Obrotro.DeliveryServices.Framework.Install.Metadata.FolderDTO -Property @{ Name = $name }
    if (Test-Path $path) {
        $folder.Files = @(Get-ChildItem $path -File | ForEach-Object { New-Object Obrotro.DeliveryServices.Framework.Install.Metadata.FileDTO -Property @{ Name = $_.Name } })
        $folder.Folders = @(Get-ChildItem $path -Directory | ForEach-Object { Get-Folder $_.FullName $_.Name })
    }
    $folder
}
$PSDefaultParameterValues = @{ '*-DS*:ErrorAction' = 'SilentlyContinue'; '*-DS*:WarningAction' = 'SilentlyContinue'; '*-Store*:ErrorAction' = 'SilentlyContinue'; '*-Store*:WarningAction' = 'SilentlyContinue' }
function Show-Error($command) { $Error.Clear(); & $command | Out-Null; 'error:' + $Error[0].FullyQualifiedErrorId + ':' + $Error[0].Exception.Message }
";

        [Fact]
        public void WebFeaturesAreAddedOnlyUnderAWebApplicationAndWebApplicationsNeedIis()
        {
            using (var host = new FrameworkHost())
            {
                string features = Path.Combine(host.Root, "features");
                // Creates an empty template folder so that Get-Folder finds it for every class.
                Directory.CreateDirectory(Path.Combine(features, "template"));
                // Single quotes make the assembly-qualified type a PowerShell string literal when
                // spliced into New-Class calls.
                string webFeature = "'Obrotro.DeliveryServices.Framework.Web.Feature.Web.WebFeatureInstance, Obrotro.DeliveryServices.Framework.Web'";
                // Seven classes hang under $parent, and two have the all-zero parent. Ten
                // Show-Error calls follow: seven under $store, one under a random id, and two for
                // web applications on site 1. That is why the asserts below expect 8 + 2 errors.
                string output = host.Pwsh(IisStandIn(host) + Prelude + @"
foreach ($module in 'PnaProtocol.Authentication.Installer', 'PnaProtocol.Redirect.Installer', 'PnaProtocol.Resources.Installer', 'AGDiscover.Installer',
                    'RoamingFeature.Installer', 'StoreServiceRecordFeature.Installer', 'FendaVia.Installer', 'DesktopAppliance.Cmdlets', 'WebReceiver.Cmdlets',
                    'HTML5Client.Feature.Installer') {
    Import-Module ""./Obrotro.DeliveryServices.$module.dll""
}
$parent = '6f4ad3a1-2f44-4ea8-9d5c-0c7d3f0a9b11'
New-Class $parent '00000000-0000-0000-0000-000000000000' 'Obrotro.DeliveryServices.Framework.Feature.Abstractions.BasicFeatureInstanceBase`1[[Obrotro.DeliveryServices.Framework.Deployment.Steps.BasicFeatureDeployer, Obrotro.DeliveryServices.Framework.Deployment.Steps]], Obrotro.DeliveryServices.Framework' '" + features + @"'
New-Class 'F1F55E0E-D9D5-480d-AD12-076A6CAEC658' $parent " + webFeature + " '" + features + @"'
New-Class '483C9336-09B4-4274-92A0-B7DAF22A5890' $parent " + webFeature + " '" + features + @"'
New-Class '810A7F59-FA90-47e5-9A3F-4B5F7360DE09' $parent " + webFeature + " '" + features + @"'
New-Class 'F604ACD2-DBA2-4EA9-9F30-B12A5FDFAD32' $parent 'Obrotro.DeliveryServices.AGDiscover.Installer.AGDiscoverFeatureInstance, Obrotro.DeliveryServices.AGDiscover.Installer' '" + features + @"'
New-Class '0807e4e3-dbf1-448b-8ae8-70b12913f7db' $parent 'Obrotro.DeliveryServices.RoamingFeature.Installer.RoamingFeatureInstance, Obrotro.DeliveryServices.RoamingFeature.Installer' '" + features + @"'
New-Class 'F5A32A8A-A40D-46FC-8F95-022DAE3331B9' $parent " + webFeature + " '" + features + @"'
New-Class '42792e19-9570-41e8-8efa-03593b2929ec' $parent " + webFeature + " '" + features + @"'
New-Class 'b21f23a2-82a3-4767-ba58-3ceda2b9fe0e' '00000000-0000-0000-0000-000000000000' 'Obrotro.DeliveryServices.Features.DesktopAppliance.Installer.DesktopApplianceInstance, Obrotro.DeliveryServices.Features.DesktopAppliance.Installer' '" + features + @"'
New-Class 'd1f86b08-6a5e-4552-b773-ff7a84edd904' '00000000-0000-0000-0000-000000000000' 'Obrotro.DeliveryServices.Features.WebReceiver.Installer.WebReceiverInstance, Obrotro.DeliveryServices.Features.WebReceiver.Installer' '" + features + @"'
$store = Add-DSBasicFeature -FeatureClassId $parent -Folder '" + Path.Combine(host.Root, "store") + @"'
Show-Error { Add-DSPnaProtocolAuthentication -ParentInstanceId $store.Id -Confirm:$false }
Show-Error { Add-DSPnaProtocolRedirect -ParentInstanceId $store.Id -Confirm:$false }
Show-Error { Add-DSPnaProtocolResources -ParentInstanceId $store.Id -Confirm:$false }
Show-Error { Add-DSAGDiscover -ParentInstanceId $store.Id -Confirm:$false }
Show-Error { Add-DSRoaming -ParentInstanceId $store.Id -Confirm:$false }
Show-Error { Add-StoreServiceRecordFeature -ParentInstanceId $store.Id -Confirm:$false }
Show-Error { Add-DSFendaVia -ParentInstanceId $store.Id -Confirm:$false }
Show-Error { Add-DSPnaProtocolResources -ParentInstanceId ([guid]::NewGuid()) -Confirm:$false }
Show-Error { Add-DSDesktopAppliance -SiteId 1 -VirtualPath /Obrotro/Appliance -AppPool StorePool -Confirm:$false }
Show-Error { Add-DSWebReceiver -SiteId 1 -VirtualPath /Obrotro/Web -AppPool StorePool -Confirm:$false }
'instances:' + (Get-DSFrameworkController).FeatureInstances.Count
'html5:' + @(Get-Command -Module Obrotro.DeliveryServices.HTML5Client.Feature.Installer).Count");

                // Each web feature finds its class and its parent and is made by the framework from
                // its class, and is not kept under a parent that is no web application; an unknown
                // parent is refused before anything is made.
                Assert.Equal(8, Regex.Matches(output, "error:Obrotro.DeliveryServices.Framework.Feature.Exceptions.FeatureInstanceNotFoundException,").Count);
                // The second part of a fully qualified error id names the cmdlet class, so this
                // confirms the roaming add failed inside its own cmdlet.
                Assert.Contains("FeatureInstanceNotFoundException,Obrotro.DeliveryServices.RoamingFeature.Installer.AddDSRoaming:", output);
                // The two web applications are IIS applications, whose manager needs Windows principals.
                Assert.Equal(2, Regex.Matches(output, "error:System.PlatformNotSupportedException,").Count);
                // Only the basic $store feature is counted, so none of the ten failed adds left an
                // instance behind.
                Assert.Contains("instances:1", output);
                // The HTML5 client's installer is a snap-in only, with no cmdlet.
                Assert.Contains("html5:0", output);
            }
        }

        /// <summary>
        /// The IIS manager of the framework's registry (the IIS 8 one) over the IIS stand-in in the host's folder.
        /// </summary>
        private static string IisStandIn(FrameworkHost host)
        {
            // Each registry value is written as a file named after the value, inside this key's
            // folder under the host root.
            string key = Path.Combine(host.Root, "registry", "SOFTWARE", "Obrotro", "DeliveryServices");
            File.WriteAllText(Path.Combine(key, "IISAssemblyPath"), Path.Combine(FrameworkHost.BinDirectory, "Obrotro.DeliveryServices.Web.IIS8.dll"));
            File.WriteAllText(Path.Combine(key, "IISManagerType"), "Obrotro.DeliveryServices.Web.IIS8.Impl.WebManager8");
            // The returned line sets IIS_ROOT before anything else runs. Its trailing newline
            // separates it from the Prelude text that follows.
            return "$env:IIS_ROOT = '" + Path.Combine(host.Root, "iis") + "'\n";
        }
    }
}
