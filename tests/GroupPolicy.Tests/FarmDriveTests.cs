using System;
using System.IO;
using Xunit;

namespace GroupPolicy.Tests
{
    /// <summary>
    /// A drive on a farm's policies, reached through the broker snap-in's cmdlets, with the farm
    /// descriptor named in the registry as the README names it.
    /// </summary>
    public class FarmDriveTests : IDisposable
    {
        /// <summary>
        /// Each script starts with this mount, because each Pwsh call is a fresh session;
        /// controller ddc1 is why the farm files are named ddc1.*.
        /// </summary>
        private const string Mount = "New-PSDrive -Name Farm -PSProvider ObrotroGroupPolicy -Root '' -Controller ddc1 | Out-Null\n";
        private readonly GroupPolicyHost host = new GroupPolicyHost();

        public FarmDriveTests()
        {
            string key = Path.Combine(host.Root, "registry", "Software", "Obrotro", "GroupPolicy");
            Directory.CreateDirectory(key);
            File.WriteAllText(Path.Combine(key, "GpoDescriptors"), "Obrotro.GroupPolicy.Schema.GpoDescriptors.XDFarm\0");
        }

        public void Dispose()
        {
            host.Dispose();
        }

        [Fact]
        public void PolicySetOnTheFarmIsReadBackInANewSession()
        {
            // The first session only writes; the second session below must find the policy and
            // setting again through the saved farm file.
            host.Pwsh(Mount + @"
New-Item Farm:/Computer/Sales | Out-Null
$setting = 'Farm:/Computer/Sales/Settings/VirtualDesktopAgent/ControllerRegistrationPort'
Set-ItemProperty $setting -Name State -Value Enabled
Set-ItemProperty $setting -Name Value -Value 8080");

            string output = host.Pwsh(Mount + @"
'policies:' + ((Get-ChildItem Farm:/Computer | ForEach-Object Name) -join ',')
$port = Get-ItemProperty Farm:/Computer/Sales/Settings/VirtualDesktopAgent/ControllerRegistrationPort
'port:' + $port.State + ',' + $port.Value");

            Assert.True(File.Exists(Path.Combine(host.Root, "farm", "ddc1.policy")));
            // The trailing NewLine checks that Unfiltered and Sales are the only policies listed,
            // in this order.
            Assert.Contains("policies:Unfiltered,Sales" + Environment.NewLine, output);
            Assert.Contains("port:Enabled,8080", output);
        }

        [Fact]
        public void SavingOnlyTheMachinePoliciesKeepsTheUserPoliciesOnTheFarm()
        {
            // The blob: machine length 1, user length 1, then the machine byte M and the user byte U.
            byte[] policies = { 1, 0, 0, 0, 1, 0, 0, 0, (byte)'M', (byte)'U' };
            Directory.CreateDirectory(Path.Combine(host.Root, "farm"));
            File.WriteAllBytes(Path.Combine(host.Root, "farm", "ddc1.policy"), policies);
            // This uses the descriptor class directly, without the drive, and loads only the
            // machine part before saving.
            host.Pwsh(@"
Add-Type -Path ./ExtensionsV2/Obrotro.RalveVan.VirtualDesktopAgent.dll
$parameters = [Obrotro.GroupPolicy.Schema.GpoDescriptors.XDFarm]::CreateParameters()
$parameters['Controller'].Value = 'ddc1'
$farm = [Obrotro.GroupPolicy.Schema.GpoDescriptors.XDFarm]::new($parameters)
$null = $farm.GetMachineGpo()
$farm.Save()");

            // The file is unchanged byte for byte, so the user byte U was written back as it was
            // read.
            Assert.Equal(policies, File.ReadAllBytes(Path.Combine(host.Root, "farm", "ddc1.policy")));
        }

        [Fact]
        public void DesktopGroupFilterMadeByNameIsReadBackInANewSession()
        {
            Guid group = Guid.NewGuid();
            Directory.CreateDirectory(Path.Combine(host.Root, "farm"));
            File.WriteAllText(Path.Combine(host.Root, "farm", "ddc1.groups"), "UUID,Name\n" + group + ",Sales Desktops\n");
            host.Pwsh(Mount + @"
New-Item Farm:/User/Sales | Out-Null
New-Item Farm:/User/Sales/Filters/DesktopGroup/Desktops -Value 'Sales Desktops' -AdminAddress ddc1 | Out-Null");

            string output = host.Pwsh(Mount + @"
$filter = Get-Item Farm:/User/Sales/Filters/DesktopGroup/Desktops
'group:' + $filter.Uuid + ',' + $filter.FilterValue");

            // The filter made by name comes back holding the group's UUID.
            Assert.Contains("group:" + group + ",Sales Desktops", output);
        }
    }
}
