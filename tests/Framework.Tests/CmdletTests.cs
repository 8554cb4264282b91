/*
 * Runs framework cmdlets as PowerShell scripts against a temporary installation; each test gets a
 * new class instance and so a new host, disposed afterwards. Each script prints tagged lines such
 * as read: or after:, and the assertions search the combined output for them. An empty list joins
 * to nothing, so its tag is followed directly by a line break. Some tests instead read the files
 * the cmdlets write under the host root.
 */
using System;
using System.IO;
using Xunit;

namespace Framework.Tests
{
    /// <summary>
    /// The framework cmdlets as PowerShell 7 runs them, on an installation in a temporary folder.
    /// </summary>
    public class CmdletTests : IDisposable
    {
        private readonly FrameworkHost host = new FrameworkHost();

        public void Dispose()
        {
            host.Dispose();
        }

        [Fact]
        public void FrameworkPropertiesAreKeptInTheRepository()
        {
            // The registry is closed after the set, so the get shows that the property survives
            // the close.
            string output = host.Pwsh(@"
Set-DSFrameworkProperty -Key Color -Value Blue
[Obrotro.DeliveryServices.Framework.Install.DSRegistry]::Close()
'read:' + (Get-DSFrameworkProperty -Key Color)
Remove-DSFrameworkProperty -Key Color
'keys:' + ((Get-DSFrameworkPropertyKeys) -join ',')");

            Assert.Contains("read:Blue", output);
            Assert.Contains("keys:" + Environment.NewLine, output);
        }

        [Fact]
        public void TenantsNeedMultipleTenancyMode()
        {
            // Add-DSTenant before the mode is set is caught and its exception type printed. After
            // Set-DSMultipleTenancyMode the same call succeeds, and the tenant is then removed by
            // its id.
            string output = host.Pwsh(@"
try { Add-DSTenant -Name Early } catch { 'refused:' + $_.Exception.GetType().Name }
Set-DSMultipleTenancyMode
$tenant = Add-DSTenant -Name Shop
'tenants:' + ((Get-DSFrameworkController).Tenants.Name -join ',')
Remove-DSTenant -Id $tenant.Id
'after:' + ((Get-DSFrameworkController).Tenants.Name -join ',')");

            Assert.Contains("refused:MultipleTenancyModeRequiredException", output);
            Assert.Contains("tenants:Shop", output);
            Assert.Contains("after:" + Environment.NewLine, output);
        }

        [Fact]
        public void LocalGroupsAndTheirMembers()
        {
            // Each group is a file under groups named after the group. As the assertion reads it,
            // the first line is the description and each following line is a member.
            string group = Path.Combine(host.Root, "groups", "StoreAdmins");
            host.Pwsh(@"
Add-DSLocalGroup -GroupName StoreAdmins -Description 'Store administrators'
Add-DSLocalGroupMember -GroupName StoreAdmins -AccountName 'HOST\alice'
Add-DSLocalGroupMember -GroupName StoreAdmins -AccountName 'HOST\bob'
Remove-DSLocalGroupMember -GroupName StoreAdmins -AccountName 'HOST\alice'");
            // alice was removed, so only bob follows the description.
            Assert.Equal(new[] { "Store administrators", @"HOST\bob" }, File.ReadAllLines(group));

            host.Pwsh("Remove-DSLocalGroup -GroupName StoreAdmins");
            Assert.False(File.Exists(group));
        }

        [Fact]
        public void UrlPrefixAccessIsReservedAndReleased()
        {
            // Access is tracked per prefix and account: a different account on the same prefix
            // reports False.
            string output = host.Pwsh(@"
Add-DSUrlPrefixAccess -UrlPrefix 'http://+:8080/Store/' -AccountName 'NT AUTHORITY\NETWORK SERVICE'
'set:' + (Get-DSIsUrlPrefixAccessSet -UrlPrefix 'http://+:8080/Store/' -AccountName 'NT AUTHORITY\NETWORK SERVICE')
'other:' + (Get-DSIsUrlPrefixAccessSet -UrlPrefix 'http://+:8080/Store/' -AccountName 'HOST\eve')
Remove-DSUrlPrefixAccess -UrlPrefix 'http://+:8080/Store/' -AccountName 'NT AUTHORITY\NETWORK SERVICE'
'after:' + (Get-DSIsUrlPrefixAccessSet -UrlPrefix 'http://+:8080/Store/' -AccountName 'NT AUTHORITY\NETWORK SERVICE')");

            Assert.Contains("set:True", output);
            Assert.Contains("other:False", output);
            Assert.Contains("after:False", output);
        }

        [Fact]
        public void AllowedClockSkewIsSetAndRead()
        {
            string output = host.Pwsh(@"
'before:' + (Get-DSAllowedClockSkew)
Set-DSAllowedClockSkew -Skew 00:07:00
'after:' + (Get-DSAllowedClockSkew)");

            // The skew reads as zero before it is set and as the set TimeSpan afterwards.
            Assert.Contains("before:00:00:00", output);
            Assert.Contains("after:00:07:00", output);
        }

        [Fact]
        public void FirewallRulesAreAddedAndRemoved()
        {
            // Each rule is a line in rules.txt with the name, description and application path
            // separated by tabs.
            string rules = Path.Combine(host.Root, "firewall", "rules.txt");
            host.Pwsh("Add-DSFirewallRule -RuleName StoreService -Description 'Store service' -ApplicationPath /opt/store/service.exe");
            Assert.StartsWith("StoreService\tStore service\t/opt/store/service.exe", File.ReadAllText(rules));

            host.Pwsh("Remove-DSFirewallRule -RuleName StoreService");
            // After removal the file still exists but holds at most whitespace.
            Assert.Equal(string.Empty, File.ReadAllText(rules).Trim());
        }

        [Fact]
        public void ReplicatedFoldersAreListed()
        {
            // The folder is created first, and its full path is passed as the value that the names
            // list prints back.
            string folder = Path.Combine(host.Root, "replicated");
            Directory.CreateDirectory(folder);
            string output = host.Pwsh(@"
Set-DSReplicatedFolder -Value '" + folder + @"'
'folders:' + (Get-DSReplicatedFolderNames)
Remove-DSReplicatedFolder -Value '" + folder + @"'
'after:' + (Get-DSReplicatedFolderNames)");

            Assert.Contains("folders:" + folder, output);
            Assert.Contains("after:" + Environment.NewLine, output);
        }

        [Fact]
        public void BasicFeatureInstanceIsDeployedConfiguredAndRemoved()
        {
            // The template has readme.txt at the top and tool.txt in bin, and the FolderDTO tree
            // in the script describes the same layout. The deploy check expects bin/tool.txt under
            // the deploy folder.
            string classFolder = Path.Combine(host.Root, "features", "Basic");
            Directory.CreateDirectory(Path.Combine(classFolder, "template", "bin"));
            File.WriteAllText(Path.Combine(classFolder, "template", "readme.txt"), "hello");
            File.WriteAllText(Path.Combine(classFolder, "template", "bin", "tool.txt"), "tool");
            string deploy = Path.Combine(host.Root, "deploy");

            // New-Dto builds a metadata type from its short name. The class must be registered
            // with the controller before Add-DSBasicFeature can add an instance of it by its id.
            string output = host.Pwsh(@"
function New-Dto($type, $properties) { New-Object ('Obrotro.DeliveryServices.Framework.Install.Metadata.' + $type) -Property $properties }
$template = New-Dto FolderDTO @{ Name = 'template'; Files = @(New-Dto FileDTO @{ Name = 'readme.txt' }); Folders = @(New-Dto FolderDTO @{ Name = 'bin'; Files = @(New-Dto FileDTO @{ Name = 'tool.txt' }) }) }
$class = New-Object Obrotro.DeliveryServices.Framework.Feature.FeatureClass -Property @{
    Type = '6f4ad3a1-2f44-4ea8-9d5c-0c7d3f0a9b11'; Name = 'Basic'; Version = '1.0.0.0'; LocalisationPath = 'loc'; TitleKey = 'title'; DescriptionKey = 'description'
    DirectoryPath = '" + classFolder + @"'; TemplateFiles = $template
    ClassDependencies = New-Object 'System.Collections.Generic.List[Obrotro.DeliveryServices.Framework.Feature.FeatureDependency]'
    InstanceFactoryType = 'Obrotro.DeliveryServices.Framework.Feature.Abstractions.BasicFeatureInstanceBase`1[[Obrotro.DeliveryServices.Framework.Deployment.Steps.BasicFeatureDeployer, Obrotro.DeliveryServices.Framework.Deployment.Steps]], Obrotro.DeliveryServices.Framework' }
(Get-DSFrameworkController).AddClass($class)
$instance = Add-DSBasicFeature -FeatureClassId 6f4ad3a1-2f44-4ea8-9d5c-0c7d3f0a9b11 -Folder '" + deploy + @"'
Set-DSFeatureInstanceProperty -FeatureInstanceId $instance.Id -Key Color -Value Red
[Obrotro.DeliveryServices.Framework.Install.DSRegistry]::Close()
'color:' + (Get-DSFeatureInstanceProperty -FeatureInstanceId $instance.Id -Key Color)
Remove-DSFeatureInstanceProperty -FeatureInstanceId $instance.Id -Key Color
'keys:' + ((Get-DSFeatureInstancePropertyKeys -FeatureInstanceId $instance.Id) -join ',')
'deployed:' + (Test-Path '" + Path.Combine(deploy, "bin", "tool.txt") + @"')
Remove-DSFeatureInstance -FeatureInstanceId $instance.Id -Confirm:$false
'instances:' + (Get-DSFrameworkController).FeatureInstances.Count");

            Assert.Contains("color:Red", output);
            // After Color is removed, the keys left are these three, in this order, none of them
            // set by the test.
            Assert.Contains("keys:DeployFolder,ConfigLocation,ConfigTypeName" + Environment.NewLine, output);
            Assert.Contains("deployed:True", output);
            Assert.Contains("instances:0", output);
            // After the instance is removed, readme.txt is not in the deploy folder and the
            // controller holds no instances.
            Assert.False(File.Exists(Path.Combine(deploy, "readme.txt")));
        }
    }
}
