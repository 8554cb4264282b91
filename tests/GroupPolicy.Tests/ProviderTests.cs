/*
 * Tests the ObrotroGroupPolicy provider through GroupPolicyHost.Pwsh. Each script starts with a
 * drive that Mount builds on a policy file in the host's folder. Many tests remove and remount the
 * drive, or start a second session, so that the check reads what was saved to the file rather than
 * what is held in memory. Results come back as prefixed lines such as "policies:", which the
 * asserts look for in the output. Pwsh fails the test on any error output, so a refusal is
 * expected only inside a try/catch.
 */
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
        /// <summary>
        /// A new host, and so a new temporary folder, for each test, because xUnit creates one
        /// instance per test.
        /// </summary>
        private readonly GroupPolicyHost host = new GroupPolicyHost();

        public void Dispose()
        {
            host.Dispose();
        }

        /// <summary>
        /// Returns one script line that mounts the file under host.Root, with scope as the
        /// -Computer or -User switch. For example, Mount("Pol", "Computer.gpf", "Computer") gives
        /// "New-PSDrive -Name Pol ... -FileGpo '&lt;Root&gt;/Computer.gpf' -Computer -Xml |
        /// Out-Null". Out-Null keeps the drive object out of the output, and the trailing newline
        /// lets the script go on.
        /// </summary>
        private string Mount(string name, string file, string scope)
        {
            return "New-PSDrive -Name " + name + " -PSProvider ObrotroGroupPolicy -Root '' -FileGpo '"
                + Path.Combine(host.Root, file) + "' -" + scope + " -Xml | Out-Null\n";
        }

        [Fact]
        public void PoliciesAndTheirSettingsAreKeptInTheStore()
        {
            // This session creates Sales, sets one of its settings, and copies the policy to
            // Sales2.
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

            // Unfiltered is listed first, although no script created it.
            Assert.Contains("policies:Unfiltered,Sales,Sales2", output);
            Assert.Contains("copy:Enabled,8080", output);
            // The newline makes sure the list ends at Sales, since "Sales,Sales2" would also
            // contain "Unfiltered,Sales".
            Assert.Contains("after:Unfiltered,Sales" + Environment.NewLine, output);
            // A missing policy gives False and no error.
            Assert.Contains("missing:False", output);
        }

        [Fact]
        public void FiltersAreValidatedAndKept()
        {
            // Under the Stop preference the bad filter value throws and the catch prints its
            // message. The drive is then remounted, so the listing below reads the file.
            string output = host.Pwsh(Mount("UPol", "User.gpf", "User") + @"
New-Item UPol:/User/Branch | Out-Null
New-Item UPol:/User/Branch/Filters/ClientIP/Office -Value 10.1.0.0-10.1.255.255 | Out-Null
try { New-Item UPol:/User/Branch/Filters/ClientIP/Bad -Value not-an-ip } catch { 'rejected:' + $_.Exception.Message }
Remove-PSDrive UPol
" + Mount("UPol", "User.gpf", "User") + @"
$filters = Get-ChildItem UPol:/User/Branch/Filters/ClientIP
'filters:' + (($filters | ForEach-Object { $_.Name + '=' + $_.FilterValue }) -join ',')");

            Assert.Contains("rejected:The IP address, range or subnet is not valid.", output);
            // The newline shows that Office is the only filter kept and that Bad was not saved.
            Assert.Contains("filters:Office=10.1.0.0-10.1.255.255" + Environment.NewLine, output);
        }

        [Fact]
        public void AStoreOfANewerVersionIsRefusedAndLeftUnchanged()
        {
            string file = Path.Combine(host.Root, "User.gpf");
            // A store written by hand whose Version metadata is newer, holding one group.
            File.WriteAllText(file, "<PolicyDocument target=\"gpfUserTargeting\"><MetaData name=\"Version\">9.0.0.0</MetaData>"
                + "<Group name=\"ctxgroup_00_4272616e6368\" /></PolicyDocument>");

            string output = host.Pwsh(Mount("UPol", "User.gpf", "User") + @"
try { New-Item UPol:/User/Sales | Out-Null; 'saved' } catch { 'refused:' + $_.Exception.GetType().Name }");

            Assert.Contains("refused:InvalidDataException", output);
            // The group written by hand is still in the file, so the refused change did not
            // rewrite it.
            Assert.Contains("ctxgroup_00_4272616e6368", File.ReadAllText(file));
        }

        [Fact]
        public void TemplatesAreExportedAndImportedBesideTheBuiltInOnes()
        {
            // Given without an extension: the export adds .gpt, as the first assert checks.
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
            // A second template under a taken name is refused.
            Assert.Contains("refused:DuplicateName Branch" + Environment.NewLine, output);
            // The import of a template named Branch, while Branch exists, is given the name
            // Branch0.
            Assert.Contains("imported:Branch0", output);
            // Seven templates are read-only, which are the built-in ones.
            Assert.Contains("builtin:7", output);
        }

        [Fact]
        public void TemplateFilesNamedLikeBuiltInOnesAreKeptWhenTemplatesAreSaved()
        {
            // Two user files whose only group has a built-in template's name, which hides it.
            host.Pwsh(@"
$dir = [Environment]::GetFolderPath('LocalApplicationData') + '\Obrotro\GroupPolicy\Templates'
$doc = '<PolicyDocument target=""GPFTarget_RESULTANT""><Group name=""ctxgroup_00_' + (-join ([Text.Encoding]::UTF8.GetBytes('XenApp_HDX_User_High_Scalability') | ForEach-Object { $_.ToString('x2') })) + '"" /></PolicyDocument>'
[IO.Directory]::CreateDirectory($dir) | Out-Null
[IO.File]::WriteAllText([IO.Path]::Combine($dir, 'old.gpt'), $doc)
[IO.File]::WriteAllText([IO.Path]::Combine($dir, 'templates.gpt'), $doc)");

            // A new template is saved into templates.gpt.
            string output = host.Pwsh(Mount("UPol", "User.gpf", "User") + @"
New-Item UPol:/User/Branch | Out-Null
New-Item Templates:/Branch -Value (Get-Item UPol:/User/Branch) | Out-Null
$dir = [Environment]::GetFolderPath('LocalApplicationData') + '\Obrotro\GroupPolicy\Templates'
'old:' + [IO.File]::Exists([IO.Path]::Combine($dir, 'old.gpt'))
'groups:' + ([regex]::Matches([IO.File]::ReadAllText([IO.Path]::Combine($dir, 'templates.gpt')), '<Group ')).Count");

            // Saving a template leaves old.gpt in place.
            Assert.Contains("old:True", output);
            // templates.gpt holds its earlier group and the new Branch, so the group named like a
            // built-in template was kept.
            Assert.Contains("groups:2", output);
        }

        [Fact]
        public void TemplatesPipedToOneFolderAreEachExportedToTheirOwnFile()
        {
            // The target folder exists beforehand, so each template is written into it as
            // <TemplateName>.gpt.
            string folder = Path.Combine(host.Root, "out");
            Directory.CreateDirectory(folder);
            // Each piped object carries TemplateName as a property, and each one leads to its own
            // export into the folder.
            host.Pwsh(Mount("UPol", "User.gpf", "User") + @"
New-Item UPol:/User/Branch | Out-Null
New-Item Templates:/First -Value (Get-Item UPol:/User/Branch) | Out-Null
New-Item Templates:/Second -Value (Get-Item UPol:/User/Branch) | Out-Null
'First', 'Second' | ForEach-Object { [pscustomobject]@{ TemplateName = $_ } } | Export-CtxGPTemplate -Path '" + folder + "'");

            Assert.True(File.Exists(Path.Combine(folder, "First.gpt")));
            Assert.True(File.Exists(Path.Combine(folder, "Second.gpt")));
        }

        [Fact]
        public void MoveOntoATakenNameKeepsThePolicyAndMoveWithinAListReorders()
        {
            // The first Move is refused because Branch is taken. Then three values are each
            // created at index 9; the output shows they end as A,B,C, and moving item 3 to item 1
            // gives C,A,B. The doubled quotes become plain quotes in PowerShell, so $values is
            // expanded.
            string output = host.Pwsh(Mount("UPol", "User.gpf", "User") + @"
New-Item UPol:/User/Sales | Out-Null
New-Item UPol:/User/Branch | Out-Null
try { Move-Item UPol:/User/Sales UPol:/User/Branch } catch { 'refused:' + $_.Exception.Message }
'policies:' + ((Get-ChildItem UPol:/User | ForEach-Object Name) -join ',')
$values = 'UPol:/User/Unfiltered/Settings/ICA/USBDevices/UsbDeviceRedirectionRules/Values'
'A', 'B', 'C' | ForEach-Object { New-Item ""$values/9"" -Value $_ | Out-Null }
Move-Item ""$values/3"" ""$values/1""
'values:' + ((Get-ChildItem $values | ForEach-Object Value) -join ',')");

            // The refusal message names the taken target.
            Assert.Contains("refused:DuplicateName Branch", output);
            // Sales is still listed under its own name after the refused move.
            Assert.Contains("policies:Unfiltered,Sales,Branch" + Environment.NewLine, output);
            // The numbers in the value paths are positions counted from 1.
            Assert.Contains("values:C,A,B" + Environment.NewLine, output);
        }
    }
}
