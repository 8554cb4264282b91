# The admin console's desktop appliance module: the authentication service's certificate that the
# desktop appliance sites (the framework's desktop appliance instances, 107) verify its tokens with,
# kept in each site's web.config certificate manager. DesktopApplianceBL runs these functions through
# the command runner.

# The framework's cmdlets and the services it installed (the console's shared helpers).
Import-Module (Join-Path $PSScriptRoot 'ServiceConfigurationModule.psm1')

$script:DesktopApplianceClass = [guid]'b21f23a2-82a3-4767-ba58-3ceda2b9fe0e'

function Update-DSDesktopAppliancesAuthenticationCertificate {
    param([Parameter(Mandatory = $true)][string]$AuthCertificateId, [Parameter(Mandatory = $true)][string]$AuthCertificateThumbprint)
    foreach ($site in Get-ServiceInstances $script:DesktopApplianceClass) {
        $application = Get-WebApplication $site
        Edit-ServiceConfiguration $application.SiteId $application.VirtualPath { param($document) Set-ServiceCertificate $document $AuthCertificateId $AuthCertificateThumbprint }
    }
}

Export-ModuleMember -Function Update-DSDesktopAppliancesAuthenticationCertificate
