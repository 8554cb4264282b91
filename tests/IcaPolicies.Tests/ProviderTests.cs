/*
 * Checks one setting from each family through the provider, for each data row. A new host mounts
 * the scope's policy file and lists the setting's category. It sets the good value, then tries the
 * bad value with its errors silenced and prints the last error's message. It then removes the
 * drive, mounts the file again and prints the property. The asserts find the leaf name in the
 * listing, the row's refusal text, and the good value read back from the file.
 */
using System.IO;
using System.Text.RegularExpressions;
using GroupPolicy.Tests;
using Xunit;

namespace IcaPolicies.Tests
{
    /// <summary>
    /// Each family's settings as the group policy provider offers them in PowerShell 7: one setting is listed, set,
    /// refused a bad value by its own check, and read back from the policy file by a new drive.
    /// </summary>
    public class ProviderTests
    {
        /// <summary>
        /// Each row gives the scope, the setting's path under Settings, the property (State or
        /// Value), a good and a bad value, and part of the refusal message.
        /// </summary>
        [Theory]
        [InlineData("User", "ICA/FileRedirection/ClientFixedDrives", "State", "Prohibited", "Maybe", "Unable to match the identifier name Maybe")]
        [InlineData("User", "ICA/DesktopUI/GraphicsQuality", "Value", "Low", "Ultra", "Unable to match the identifier name Ultra")]
        [InlineData("User", "ICA/Multimedia/HDXMediaStreamForFlash/FlashLatencyThreshold", "Value", "100", "6000", "between 0 and 5000")]
        [InlineData("User", "ICA/Bandwidth/AudioBandwidthPercent", "Value", "50", "150", "percentage between 0 and 100")]
        [InlineData("User", "ICA/Graphics/DisplayMemoryLimit", "Value", "65536", "64", "between 128 and 131072 KB")]
        [InlineData("Computer", "ICA/Printing/UniversalPrintServer/UpsCgpPort", "Value", "7230", "70000", "The CGP port number is not valid.")]
        [InlineData("User", "ICA/Ports/ClientComPortsAutoConnection", "State", "Enabled", "Always", "Unable to match the identifier name Always")]
        [InlineData("Computer", "PowerAndCapacityManagement/FarmName", "Value", "Farm1", "Sales/East", "The farm name must be 1 to 80 characters")]
        [InlineData("Computer", "VirtualIP/EnhancedCompatibility", "State", "Disabled", "Sometimes", "Unable to match the identifier name Sometimes")]
        [InlineData("Computer", "VirtualDesktopAgent/ProGraphics/ProGraphicsObj", "Value", "5242900", "1310800", "minimum quality cannot be greater than the maximum")]
        public void SettingIsListedSetRefusedABadValueAndReadBack(string scope, string setting, string property, string good, string bad, string refusal)
        {
            // A separate host for each row, so each row starts from its own empty policy file.
            using (var host = new GroupPolicyHost())
            {
                string mount = "New-PSDrive -Name Pol -PSProvider ObrotroGroupPolicy -Root '' -FileGpo '"
                    + Path.Combine(host.Root, scope + ".gpf") + "' -" + scope + " -Xml | Out-Null\n";
                string path = "'Pol:/" + scope + "/Unfiltered/Settings/" + setting + "'";
                // The category is the path up to its last slash; for example,
                // "ICA/FileRedirection/ClientFixedDrives" gives "ICA/FileRedirection".
                string category = setting.Substring(0, setting.LastIndexOf('/'));
                // The bad set runs with SilentlyContinue, so its error is kept in $Error and not
                // written to stderr, which would fail Pwsh.
                string output = host.Pwsh(mount
                    + "'listed:' + ((Get-ChildItem 'Pol:/" + scope + "/Unfiltered/Settings/" + category + "' | ForEach-Object PSChildName) -join ',')\n"
                    + "Set-ItemProperty " + path + " -Name " + property + " -Value " + good + "\n"
                    + "Set-ItemProperty " + path + " -Name " + property + " -Value " + bad + " -ErrorAction SilentlyContinue\n"
                    + "'refused:' + $Error[0].Exception.Message\n"
                    + "Remove-PSDrive Pol\n" + mount
                    + "'read:' + (Get-ItemProperty " + path + ")." + property + "\n");

                // The word boundaries match the leaf name, such as "ClientFixedDrives", as a whole
                // word in the list.
                Assert.Matches("listed:.*\\b" + setting.Substring(category.Length + 1) + "\\b", output);
                // Escaped because refusal texts hold characters such as '.'.
                Assert.Matches("refused:.*" + Regex.Escape(refusal), output);
                // Carriage returns are removed so that "\n" ends the line under either line
                // ending, which also rules out a longer value that starts with the good one.
                Assert.Contains("read:" + good + "\n", output.Replace("\r", string.Empty));
            }
        }
    }
}
