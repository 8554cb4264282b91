/*
 * Runs every protocol installer cmdlet in one PowerShell session against a temporary installation.
 * The script registers an authentication service feature class and adds one instance of it. Then,
 * for each protocol, it imports the installer module, registers the protocol's class with the
 * service class as parent, and runs the cmdlet with errors silenced. It prints the cmdlet's error
 * as a tagged line of exception type and message. The test checks that every cmdlet stopped at the
 * missing parent web application and that only the service instance was left.
 */
using System.IO;
using System.Linq;
using Framework.Tests;
using Xunit;

namespace AuthProtocols.Tests
{
    /// <summary>
    /// The protocols' Add-DS… installer cmdlets in PowerShell 7, on the framework tests'
    /// installation in a temporary folder with an authentication service instance. A protocol is a
    /// web feature: it deploys into the web application above the service (IIS, which cannot be set
    /// up here), so each cmdlet runs, with its own feature class, up to that deployment.
    /// </summary>
    public class InstallerCmdletTests
    {
        /// <summary>
        /// Each row holds three values in order: the protocol name (which also forms the installer
        /// module's file name and the class name), the cmdlet, and the feature class id. The script
        /// below is generated from the rows in this order.
        /// </summary>
        private static readonly string[][] Protocols =
        {
            new[] { "Certificate", "Add-DSCertificateAuthentication", "9A837C79-DDE5-4288-BDD1-BAE951A06498" },
            new[] { "GallaVik", "Add-DSGallaVikAuthentication", "EB6311C8-3627-4df4-9B22-DF66EBBBB492" },
            new[] { "MireTor", "Add-DSMireTorAuthentication", "D419AE28-347A-41DD-8CCB-2C9DBF8EFCE9" },
            new[] { "Explicit", "Add-DSExplicitAuthentication", "D9C049FB-9ADA-4acc-B396-F382B9DC81BD" },
            new[] { "FormsProtocol", "Add-DSFormsProtocol", "4E24D3CD-DA5C-45b8-A0A8-2FA974535336" },
            new[] { "IntegratedWindows", "Add-DSIntegratedWindowsAuthentication", "79CB0B71-0F5F-4319-9A91-3EB60D5A1BF7" },
        };

        [Fact]
        public void EachCmdletAddsItsOwnProtocolClassUnderTheServiceUpToTheWebDeployment()
        {
            // The using block disposes the host once the script's output has been checked.
            using (var host = new FrameworkHost())
            {
                // The classes' TemplateFiles name a template folder under the features directory,
                // so that folder is created here before the script adds any class.
                Directory.CreateDirectory(Path.Combine(host.Root, "features", "template"));
                // Add-Class builds a FeatureClass from its arguments and registers it with the
                // controller. ParentType defaults to the empty Guid, so only the protocol classes,
                // which pass $serviceClass, get a parent. $Error.Clear() before each cmdlet makes
                // $Error[0] come from that cmdlet alone, not from an earlier protocol.
                string output = host.Pwsh(@"
function Add-Class($id, $name, $factory, $parent = [Guid]::Empty) {
    (Get-DSFrameworkController).AddClass((New-Object Obrotro.DeliveryServices.Framework.Feature.FeatureClass -Property @{
        Type = $id; Name = $name; Version = '1.0.0.0'; LocalisationPath = 'loc'; TitleKey = 'title'; DescriptionKey = 'description'
        DirectoryPath = '" + Path.Combine(host.Root, "features") + @"'; TemplateFiles = (New-Object Obrotro.DeliveryServices.Framework.Install.Metadata.FolderDTO -Property @{ Name = 'template' })
        ClassDependencies = New-Object 'System.Collections.Generic.List[Obrotro.DeliveryServices.Framework.Feature.FeatureDependency]'; InstanceFactoryType = $factory; ParentType = $parent }))
}
$serviceClass = 'f6187c57-9ed1-4169-9c81-bfd94c9b1123'
Add-Class $serviceClass AuthenticationService 'Obrotro.DeliveryServices.Framework.Feature.Abstractions.BasicFeatureInstanceBase`1[[Obrotro.DeliveryServices.Framework.Deployment.Steps.BasicFeatureDeployer, Obrotro.DeliveryServices.Framework.Deployment.Steps]], Obrotro.DeliveryServices.Framework'
$service = Add-DSBasicFeature -FeatureClassId $serviceClass -Folder '" + Path.Combine(host.Root, "authentication") + @"'
" + string.Concat(Protocols.Select(p => @"
Import-Module ./Obrotro.DeliveryServices.Authentication." + p[0] + @".Installer.dll
Add-Class " + p[2] + " " + p[0] + @" 'Obrotro.DeliveryServices.Authentication.Services.Framework.Admin.ProtocolFeatureInstanceBase, Obrotro.DeliveryServices.Authentication.Services.Framework.Admin' $serviceClass
$Error.Clear(); " + p[1] + @" -ParentInstanceId $service.Id -Confirm:$false -ErrorAction SilentlyContinue -WarningAction SilentlyContinue | Out-Null
'" + p[1] + @":' + $Error[0].Exception.GetType().Name + ':' + $Error[0].Exception.Message")) + @"
'instances:' + (Get-DSFrameworkController).FeatureInstances.Count");

                foreach (var protocol in Protocols)
                {
                    // Each tagged line must carry this exception type and message, meaning the
                    // cmdlet got as far as looking for the web application to deploy into and did
                    // not find one.
                    Assert.Contains(protocol[1] + ":FeatureInstanceNotFoundException:the parent web application not found message", output);
                }

                // Only the service instance added at the start remains, so no protocol cmdlet left
                // an instance of its own behind.
                Assert.Contains("instances:1", output);
            }
        }
    }
}
