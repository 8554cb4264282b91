# The admin console's authentication module: the authentication services (the framework's
# authentication service instances, 073) and the protocols deployed in them. AuthenticationBL runs
# these functions through the command runner.

# The framework's cmdlets and the services it installed (the console's shared helpers).
Import-Module (Join-Path $PSScriptRoot 'ServiceConfigurationModule.psm1')

$script:AuthenticationServiceClass = [guid]'f6187c57-9ed1-4169-9c81-bfd94c9b1123'

# The protocols deployed in a service: its child feature instances, as the console reads them
# (ProtocolsParser): the protocol's choice, display, class and instance.
function Get-Protocols($service) {
    $order = 0
    @((Get-DSFrameworkController).FeatureInstances | Where-Object { $_.ParentInstance -eq $service.Id } | ForEach-Object {
        [pscustomobject]@{ NameKey = ''; Localizer = ''; Choice = $_.FeatureClass.Name; DisplayInConsole = $true; Enabled = $true
            Dependencies = @(); FeatureClass = "$($_.ClassType)"; InstanceId = "$($_.Id)"; DisplayOrder = $order++ }
    })
}

function ConvertTo-Summary($service) {
    [pscustomobject](@{ Url = "$($service.VirtualPath)"; ServiceId = "$($service.Id)"; ServiceTokenCertificate = $null
        ServiceTokenCertificateId = $null; IISCertificate = $null; UseHttps = $false; Protocols = Get-Protocols $service
        MerchandisingServerUrls = @() } + (Get-SiteDetails $service))
}

function Get-DSAuthenticationServicesSummary {
    Get-ServiceInstances $script:AuthenticationServiceClass | ForEach-Object { ConvertTo-Summary $_ }
}

function Get-DSAuthenticationServiceSummary {
    param([Parameter(Mandatory = $true)][long]$SiteId, [Parameter(Mandatory = $true)][string]$VirtualPath)
    Get-ServiceInstances $script:AuthenticationServiceClass | Where-Object { $_.SiteId -eq $SiteId -and $_.VirtualPath -eq $VirtualPath } |
        ForEach-Object { ConvertTo-Summary $_ }
}

function Get-DSProtocolsDeployed {
    param([Parameter(Mandatory = $true)][long]$SiteId, [Parameter(Mandatory = $true)][string]$VirtualPath)
    Get-ServiceInstances $script:AuthenticationServiceClass | Where-Object { $_.SiteId -eq $SiteId -and $_.VirtualPath -eq $VirtualPath } |
        ForEach-Object { [pscustomobject]@{ Protocols = Get-Protocols $_ } }
}

Export-ModuleMember -Function Get-DSAuthenticationServicesSummary, Get-DSAuthenticationServiceSummary, Get-DSProtocolsDeployed
