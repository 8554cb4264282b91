using System;
using System.IO;
using Xunit;

namespace GroupPolicy.Tests
{
    /// <summary>
    /// The group policy provider as PowerShell 7 runs it, over policy files in a temporary folder.
    /// </summary>
    public class ProviderTests : IDisposable
    {
        private readonly GroupPolicyHost host = new GroupPolicyHost();

        public void Dispose()
        {
            host.Dispose();
        }

        private string Mount(string name, string file, string scope)
        {
            return "New-PSDrive -Name " + name + " -PSProvider ObrotroGroupPolicy -Root '' -FileGpo '"
                + Path.Combine(host.Root, file) + "' -" + scope + " -Xml | Out-Null\n";
        }

        [Fact]
        public void PoliciesAndTheirSettingsAreKeptInTheStore()
        {
            host.Pwsh(Mount("Pol", "Computer.gpf", "Computer") + @"
New-Item Pol:/Computer/Sales | Out-Null
$setting = 'Pol:/Computer/Sales/Settings/VirtualDesktopAgent/ControllerRegistrationPort'
Set-ItemProperty $setting -Name State -Value Enabled
Set-ItemProperty $setting -Name Value -Value 8080
Copy-Item Pol:/Computer/Sales Pol:/Computer/Sales2");

            // A new session reads the store again.
            string output = host.Pwsh(Mount("Pol", "Computer.gpf", "Computer") + @"
'policies:' + ((Get-ChildItem Pol:/Computer | ForEach-Object Name) -join ',')
$copy = Get-ItemProperty Pol:/Computer/Sales2/Settings/VirtualDesktopAgent/ControllerRegistrationPort
'copy:' + $copy.State + ',' + $copy.Value
Remove-Item Pol:/Computer/Sales2 -Recurse
'after:' + ((Get-ChildItem Pol:/Computer | ForEach-Object Name) -join ',')
'missing:' + (Test-Path Pol:/Computer/Nothing)");

            Assert.Contains("policies:Unfiltered,Sales,Sales2", output);
            Assert.Contains("copy:Enabled,8080", output);
            Assert.Contains("after:Unfiltered,Sales" + Environment.NewLine, output);
            Assert.Contains("missing:False", output);
        }

        [Fact]
        public void FiltersAreValidatedAndKept()
        {
            string output = host.Pwsh(Mount("UPol", "User.gpf", "User") + @"
New-Item UPol:/User/Branch | Out-Null
New-Item UPol:/User/Branch/Filters/ClientIP/Office -Value 10.1.0.0-10.1.255.255 | Out-Null
try { New-Item UPol:/User/Branch/Filters/ClientIP/Bad -Value not-an-ip } catch { 'rejected:' + $_.Exception.Message }
Remove-PSDrive UPol
" + Mount("UPol", "User.gpf", "User") + @"
$filters = Get-ChildItem UPol:/User/Branch/Filters/ClientIP
'filters:' + (($filters | ForEach-Object { $_.Name + '=' + $_.FilterValue }) -join ',')");

            Assert.Contains("rejected:The IP address, range or subnet is not valid.", output);
            Assert.Contains("filters:Office=10.1.0.0-10.1.255.255" + Environment.NewLine, output);
        }

        [Fact]
        public void TemplatesAreExportedAndImportedBesideTheBuiltInOnes()
        {
            string exported = Path.Combine(host.Root, "branch");
            string output = host.Pwsh(Mount("UPol", "User.gpf", "User") + @"
New-Item UPol:/User/Branch | Out-Null
New-Item Templates:/Branch -Value (Get-Item UPol:/User/Branch) | Out-Null
try { New-Item Templates:/Branch -Value (Get-Item UPol:/User/Branch) } catch { 'refused:' + $_.Exception.Message }
Export-CtxGPTemplate -TemplateName Branch -Path '" + exported + @"'
$imported = Import-CtxGPTemplate -Path '" + exported + @".gpt'
'imported:' + $imported.Name
'builtin:' + (Get-ChildItem Templates: | Where-Object ReadOnly).Count");

            Assert.True(File.Exists(exported + ".gpt"));
            Assert.Contains("refused:DuplicateName Branch" + Environment.NewLine, output);
            Assert.Contains("imported:Branch0", output);
            Assert.Contains("builtin:7", output);
        }
    }
}
