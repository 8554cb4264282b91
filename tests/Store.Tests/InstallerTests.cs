using System.IO;
using System.Text.RegularExpressions;
using Framework.Tests;
using Xunit;

namespace Store.Tests
{
    /// <summary>
    /// The store's installer cmdlets in PowerShell 7, against the framework's file-based controller.
    /// Deploying into a web application needs IIS and Windows principals, so here the cmdlet runs up
    /// to the feature instance's own check of its parent.
    /// </summary>
    public class InstallerTests
    {
        [Fact]
        public void StoreFeaturesAreAddedInPowerShellOnlyUnderAWebApplication()
        {
            using (var host = new FrameworkHost())
            {
                Directory.CreateDirectory(Path.Combine(host.Root, "features", "template"));
                string output = host.Pwsh(@"
Import-Module ./Obrotro.DeliveryServices.ResourcesCommon.Installer.dll
Import-Module ./Obrotro.DeliveryServices.Web.Commands.dll
function New-Class($type, $parent, $factory) {
    $class = New-Object Obrotro.DeliveryServices.Framework.Feature.FeatureClass -Property @{
        Type = $type; ParentType = $parent; Name = 'Class' + $type; Version = '1.0.0.0'; LocalisationPath = 'loc'; TitleKey = 'title'; DescriptionKey = 'description'
        DirectoryPath = '" + Path.Combine(host.Root, "features") + @"'
        TemplateFiles = New-Object Obrotro.DeliveryServices.Framework.Install.Metadata.FolderDTO -Property @{ Name = 'template' }
        ClassDependencies = New-Object 'System.Collections.Generic.List[Obrotro.DeliveryServices.Framework.Feature.FeatureDependency]'
        InstanceFactoryType = $factory }
    (Get-DSFrameworkController).AddClass($class)
}
New-Class '6f4ad3a1-2f44-4ea8-9d5c-0c7d3f0a9b11' '00000000-0000-0000-0000-000000000000' 'Obrotro.DeliveryServices.Framework.Feature.Abstractions.BasicFeatureInstanceBase`1[[Obrotro.DeliveryServices.Framework.Deployment.Steps.BasicFeatureDeployer, Obrotro.DeliveryServices.Framework.Deployment.Steps]], Obrotro.DeliveryServices.Framework'
New-Class '879ab142-f796-4d9c-9523-a46848299025' '6f4ad3a1-2f44-4ea8-9d5c-0c7d3f0a9b11' 'Obrotro.DeliveryServices.Framework.Web.Feature.Web.WebFeatureInstance, Obrotro.DeliveryServices.Framework.Web'
New-Class '5af80ac4-488f-43bb-a162-3cfef90ea5ff' '6f4ad3a1-2f44-4ea8-9d5c-0c7d3f0a9b11' 'Obrotro.DeliveryServices.DazzleResources.Installer.DazzleResourcesFeatureInstance, Obrotro.DeliveryServices.DazzleResources.Installer'
$store = Add-DSBasicFeature -FeatureClassId 6f4ad3a1-2f44-4ea8-9d5c-0c7d3f0a9b11 -Folder '" + Path.Combine(host.Root, "store") + @"'
$PSDefaultParameterValues = @{ '*-DS*:ErrorAction' = 'SilentlyContinue'; '*-DS*:WarningAction' = 'SilentlyContinue' }
function Show-Error($command) { $Error.Clear(); & $command | Out-Null; 'error:' + $Error[0].FullyQualifiedErrorId + ':' + $Error[0].Exception.Message }
Show-Error { Add-DSResourcesCommon -ParentInstanceId $store.Id -Confirm:$false }
Show-Error { Add-DSResourcesCommon -ParentInstanceId ([guid]::NewGuid()) -Confirm:$false }
Show-Error { Add-DSWebFeature -FeatureClassId 5af80ac4-488f-43bb-a162-3cfef90ea5ff -ParentInstanceId $store.Id -Confirm:$false }
'instances:' + (Get-DSFrameworkController).FeatureInstances.Count");

                // The feature is a web feature: under a parent that is no web application it is not kept, and
                // an unknown parent is refused before anything is created.
                Assert.Equal(2, Regex.Matches(output, "error:Obrotro.DeliveryServices.Framework.Feature.Exceptions.FeatureInstanceNotFoundException,Obrotro.DeliveryServices.ResourcesCommon.Installer.cmdlets.AddDSResourcesCommon:").Count);
                // The DazzleResources feature instance (100) is made by the framework from its class
                // and stops at the same check.
                Assert.Contains("error:Obrotro.DeliveryServices.Framework.Feature.Exceptions.FeatureInstanceNotFoundException,Obrotro.DeliveryServices.Web.Commands.AddDSWebFeature:", output);
                Assert.Contains("instances:1", output);
            }
        }
    }
}
