# The admin console's legacy support module: PNAgent support of the stores (the PNA protocol features,
# authentication 143 and resources 147, deployed in the store's web application, their password change
# option in the store's web.config) and the web site's default PNAgent store (the PNA redirect, 145,
# whose pnaRedirect section names the store's config.xml). LegacySupportBL runs these functions through
# the command runner.

# The framework's cmdlets and the services it installed (the console's shared helpers).
Import-Module (Join-Path $PSScriptRoot 'ServiceConfigurationModule.psm1')

$script:StoreClass = [guid]'879ab142-f796-4d9c-9523-a46848299025'
$script:PnaAuthenticationClass = [guid]'f1f55e0e-d9d5-480d-ad12-076a6caec658'
$script:PnaResourcesClass = [guid]'810a7f59-fa90-47e5-9a3f-4b5f7360de09'
$script:PnaRedirectClass = [guid]'483c9336-09b4-4274-92a0-b7daf22a5890'

# The feature instances of the classes deployed in the web application at the web site's virtual path.
function Get-Features([guid[]]$Classes, [long]$SiteId, [string]$VirtualPath) {
    @((Get-DSFrameworkController).FeatureInstances | Where-Object { $_.ClassType -in $Classes } | Where-Object {
        $application = Get-WebApplication $_
        $application.SiteId -eq $SiteId -and (-not $VirtualPath -or $application.VirtualPath -eq $VirtualPath)
    })
}

# Whether PNAgent users of the store may change an expired password.
function Set-PasswordChange([long]$SiteId, [string]$VirtualPath, [bool]$Allowed) {
    Edit-ServiceConfiguration $SiteId $VirtualPath {
        param($document)
        (Get-ConfigurationElement $document 'obrotro.deliveryservices/pnaProtocolAuthentication').SetAttribute('changePasswordEnabled', $Allowed.ToString().ToLowerInvariant())
        (Get-ConfigurationElement $document 'obrotro.deliveryservices/pnaProtocolResources').SetAttribute('changePasswordAllowed', $(if ($Allowed) { 'ExpiredOnly' } else { 'Never' }))
    }
}

function Enable-DSPnaSupport {
    param([Parameter(Mandatory = $true)][long]$siteId, [Parameter(Mandatory = $true)][string]$virtualPath, [bool]$allowUserPasswordChange)
    Import-Module (Get-SnapInPath 'Obrotro.DeliveryServices.PnaProtocol.Authentication.Installer')
    Import-Module (Get-SnapInPath 'Obrotro.DeliveryServices.PnaProtocol.Resources.Installer')
    if (-not (Get-Features $script:PnaAuthenticationClass $siteId $virtualPath)) {
        $null = Add-DSPnaProtocolAuthentication -SiteId $siteId -VirtualPath $virtualPath -ErrorAction Stop
    }
    if (-not (Get-Features $script:PnaResourcesClass $siteId $virtualPath)) {
        $null = Add-DSPnaProtocolResources -SiteId $siteId -VirtualPath $virtualPath -ErrorAction Stop
    }
    Set-PasswordChange $siteId $virtualPath $allowUserPasswordChange
}

function Disable-DSPnaSupport {
    param([Parameter(Mandatory = $true)][long]$siteId, [Parameter(Mandatory = $true)][string]$virtualPath)
    Get-Features ($script:PnaResourcesClass, $script:PnaAuthenticationClass) $siteId $virtualPath |
        ForEach-Object { Remove-DSFeatureInstance -FeatureInstance $_ -Confirm:$false -ErrorAction Stop }
}

# Every store with PNAgent support gets the password change option.
function Set-DSPasswordChangeOptionForAllPnaStore {
    param([Parameter(Mandatory = $true)][bool]$allowUserPasswordChange)
    foreach ($store in Get-ServiceInstances $script:StoreClass) {
        $application = Get-WebApplication $store
        if (Get-Features $script:PnaResourcesClass $application.SiteId $application.VirtualPath) {
            Set-PasswordChange $application.SiteId $application.VirtualPath $allowUserPasswordChange
        }
    }
}

# The web site's PNA redirect, or nothing.
function Get-PnaRedirect([long]$siteId) {
    Get-Features $script:PnaRedirectClass $siteId $null | Select-Object -First 1
}

function Get-DSDefaultPnaConfigUrl {
    param([Parameter(Mandatory = $true)][long]$siteId)
    $redirect = Get-PnaRedirect $siteId
    if ($redirect) {
        $application = Get-WebApplication $redirect
        $section = (Read-ServiceConfiguration $application.SiteId $application.VirtualPath).SelectSingleNode('/configuration/obrotro.deliveryservices/pnaRedirect')
        [pscustomobject]@{ PnaConfigUrl = $(if ($section) { $section.GetAttribute('xmlConfigUrl') } else { '' }) }
    }
}

# The web site's default PNAgent store: its redirect (deployed at the site's root application when the
# site has none) sends PNAgent clients to the store's config.xml.
function Set-DSDefaultPnaStore {
    param([Parameter(Mandatory = $true)][long]$siteId, [Parameter(Mandatory = $true)][string]$pnaConfigUrl)
    $redirect = Get-PnaRedirect $siteId
    if (-not $redirect) {
        Import-Module (Get-SnapInPath 'Obrotro.DeliveryServices.PnaProtocol.Redirect.Installer')
        $redirect = Add-DSPnaProtocolRedirect -SiteId $siteId -VirtualPath '/' -ErrorAction Stop
    }
    $application = Get-WebApplication $redirect
    Edit-ServiceConfiguration $application.SiteId $application.VirtualPath {
        param($document)
        (Get-ConfigurationElement $document 'obrotro.deliveryservices/pnaRedirect').SetAttribute('xmlConfigUrl', $pnaConfigUrl)
    }
}

function Clear-DSDefaultPnaStore {
    param([Parameter(Mandatory = $true)][long]$siteId)
    $redirect = Get-PnaRedirect $siteId
    if ($redirect) {
        Remove-DSFeatureInstance -FeatureInstance $redirect -Confirm:$false -ErrorAction Stop
    }
}

Export-ModuleMember -Function Enable-DSPnaSupport, Disable-DSPnaSupport, Set-DSPasswordChangeOptionForAllPnaStore, Get-DSDefaultPnaConfigUrl,
    Set-DSDefaultPnaStore, Clear-DSDefaultPnaStore
