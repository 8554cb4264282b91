/*
 * Runs a PowerShell script through FrameworkHost and checks its printed text for two expected
 * refusals from Add-DSAuthenticationProtocol. The script registers a base feature class and a
 * protocol class whose parent is that base, and adds one instance of the base in an authentication
 * folder. It then calls the cmdlet first with an unregistered class id and then with the protocol
 * class. Show-Error prints the first error id and message of each call, and a last line prints how
 * many feature instances the controller holds.
 */
using System.IO;
using Framework.Tests;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// The authentication service's installer cmdlet (073, on 072's protocol feature base) in
    /// PowerShell 7, on the framework tests' installation in a temporary folder. A protocol is a
    /// web feature: it deploys into the web application above the authentication service (IIS,
    /// which 197's cmdlet cannot set up here), so here the cmdlet runs up to that deployment.
    /// </summary>
    public class CmdletTests
    {
        [Fact]
        public void ProtocolNeedsItsFeatureClassAndAWebApplicationAboveTheService()
        {
            using (var host = new FrameworkHost())
            {
                // Both classes list a template folder under features as their template files, so
                // that folder must exist before the classes are added.
                Directory.CreateDirectory(Path.Combine(host.Root, "features", "template"));
                // The default parameter values keep the cmdlet from stopping or prompting, so each
                // failure is recorded in $Error for Show-Error to read instead of ending the
                // script.
                string output = host.Pwsh(@"
Import-Module ./Obrotro.DeliveryServices.Authentication.Services.Installer.dll
function Add-Class($id, $name, $factory, $parent = [Guid]::Empty) {
    (Get-DSFrameworkController).AddClass((New-Object Obrotro.DeliveryServices.Framework.Feature.FeatureClass -Property @{
        Type = $id; Name = $name; Version = '1.0.0.0'; LocalisationPath = 'loc'; TitleKey = 'title'; DescriptionKey = 'description'
        DirectoryPath = '" + Path.Combine(host.Root, "features") + @"'; TemplateFiles = (New-Object Obrotro.DeliveryServices.Framework.Install.Metadata.FolderDTO -Property @{ Name = 'template' })
        ClassDependencies = New-Object 'System.Collections.Generic.List[Obrotro.DeliveryServices.Framework.Feature.FeatureDependency]'; InstanceFactoryType = $factory; ParentType = $parent }))
}
Add-Class f6187c57-9ed1-4169-9c81-bfd94c9b1123 AuthenticationService 'Obrotro.DeliveryServices.Framework.Feature.Abstractions.BasicFeatureInstanceBase`1[[Obrotro.DeliveryServices.Framework.Deployment.Steps.BasicFeatureDeployer, Obrotro.DeliveryServices.Framework.Deployment.Steps]], Obrotro.DeliveryServices.Framework'
Add-Class 0d4a2e31-7c55-4a0e-9d8f-2b3c1e6f7a80 ExplicitForms 'Obrotro.DeliveryServices.Authentication.Services.Framework.Admin.ProtocolFeatureInstanceBase, Obrotro.DeliveryServices.Authentication.Services.Framework.Admin' f6187c57-9ed1-4169-9c81-bfd94c9b1123
$service = Add-DSBasicFeature -FeatureClassId f6187c57-9ed1-4169-9c81-bfd94c9b1123 -Folder '" + Path.Combine(host.Root, "authentication") + @"'
$PSDefaultParameterValues = @{ 'Add-DSAuthenticationProtocol:ErrorAction' = 'SilentlyContinue'; 'Add-DSAuthenticationProtocol:WarningAction' = 'SilentlyContinue'; 'Add-DSAuthenticationProtocol:Confirm' = $false }
function Show-Error($command) { $Error.Clear(); & $command | Out-Null; 'error:' + $Error[0].FullyQualifiedErrorId + ':' + $Error[0].Exception.Message }
Show-Error { Add-DSAuthenticationProtocol -FeatureClassId 11111111-2222-3333-4444-555555555555 -ParentInstanceId $service.Id }
Show-Error { Add-DSAuthenticationProtocol -FeatureClassId 0d4a2e31-7c55-4a0e-9d8f-2b3c1e6f7a80 -ParentInstanceId $service.Id }
'instances:' + (Get-DSFrameworkController).FeatureInstances.Count");

                // An id with no registered class fails at the class lookup.
                Assert.Contains("error:Obrotro.DeliveryServices.Framework.Feature.Exceptions.FeatureClassNotFoundException,Obrotro.DeliveryServices.Authentication.Services.Installer.Cmdlets.AddDSExplicitAuthentication", output);
                // The protocol class is registered, but the script adds no web application
                // instance, so the lookup for the parent web application fails with this message.
                Assert.Contains("error:Obrotro.DeliveryServices.Framework.Feature.Exceptions.FeatureInstanceNotFoundException,Obrotro.DeliveryServices.Authentication.Services.Installer.Cmdlets.AddDSExplicitAuthentication:the parent web application not found message", output);
                // Only the service instance remains, so neither failed call left a protocol
                // instance behind.
                Assert.Contains("instances:1", output);
            }
        }
    }
}
