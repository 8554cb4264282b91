using System.IO;
using Framework.Tests;
using Xunit;

namespace StoreWing.Tests
{
    /// <summary>
    /// The subscriptions store's installer cmdlets in PowerShell 7, against the framework's
    /// file-based controller.
    /// </summary>
    public class InstallerTests
    {
        /// <summary>
        /// Installing the Windows service needs Windows principals (NTAccount), which PowerShell 7
        /// on Linux lacks: the cmdlet runs the feature's deployment, which fails there, and no
        /// instance is kept.
        /// </summary>
        [Fact]
        public void AddDSSubscriptionsStoreServiceDeploysTheFeatureInPowerShell()
        {
            using (var host = new FrameworkHost())
            {
                Directory.CreateDirectory(Path.Combine(host.Root, "features", "template"));
                string output = host.Pwsh(@"
Import-Module ./Obrotro.DeliveryServices.SubscriptionsStoreService.Installer.dll
$class = New-Object Obrotro.DeliveryServices.Framework.Feature.FeatureClass -Property @{
    Type = '43102B74-C9D6-428C-AF31-9A0AF4C14073'; ParentType = '00000000-0000-0000-0000-000000000000'; Name = 'SubscriptionsStoreService'; Version = '1.0.0.0'
    LocalisationPath = 'loc'; TitleKey = 'title'; DescriptionKey = 'description'
    DirectoryPath = '" + Path.Combine(host.Root, "features") + @"'
    TemplateFiles = New-Object Obrotro.DeliveryServices.Framework.Install.Metadata.FolderDTO -Property @{ Name = 'template' }
    ClassDependencies = New-Object 'System.Collections.Generic.List[Obrotro.DeliveryServices.Framework.Feature.FeatureDependency]'
    InstanceFactoryType = 'Obrotro.DeliveryServices.SubscriptionsStoreService.FeatureInstance.SubscriptionsStoreServiceFeatureInstance, Obrotro.DeliveryServices.SubscriptionsStoreService.FeatureInstance' }
(Get-DSFrameworkController).AddClass($class)
$PSDefaultParameterValues = @{ '*-DS*:ErrorAction' = 'SilentlyContinue'; '*-DS*:WarningAction' = 'SilentlyContinue' }
$Error.Clear()
Add-DSSubscriptionsStoreService -Folder '" + Path.Combine(host.Root, "service") + @"' -Confirm:$false | Out-Null
'error:' + $Error[0].Exception.ToString()
'instances:' + (Get-DSFrameworkController).FeatureInstances.Count");
                Assert.Contains("SubscriptionsStoreServiceFeatureInstance.Deploy", output);
                Assert.Contains("instances:0", output);
            }
        }
    }
}
