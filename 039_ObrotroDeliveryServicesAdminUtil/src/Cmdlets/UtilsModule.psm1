# The admin console's utilities module: the IIS web sites and the services installed in them, the
# host base URL and IIS web site that the services share (kept in the framework controller's
# property bag), the Delivery Services certificate store, the console's plug-in switches (in the
# console's registry key, where plug-in discovery reads them) and Windows features. UtilitiesBL,
# IISBL, CertificateBL and WindowsFeatureBL run these functions through the command runner.

# The framework's and the web cmdlets, from their snap-in assemblies beside the console's assemblies.
foreach ($snapIn in 'Obrotro.DeliveryServices.Framework.Commands', 'Obrotro.DeliveryServices.Web.Commands') {
    if (-not (Get-Module $snapIn)) {
        Import-Module (Join-Path (Split-Path $PSScriptRoot) "$snapIn.dll")
    }
}

$script:HostBaseUrlKey = 'HostBaseUrl'
$script:SiteIdKey = 'IISSiteId'
$script:PluginsKey = 'HKLM:\SOFTWARE\Obrotro\DeliveryServicesManagement\Plugins'

#region IIS

function Get-DSWebSiteList {
    foreach ($site in Get-DSWebSite) {
        [pscustomobject]@{
            Name = $site.Name
            Id = $site.Id
            Applications = @($site.Applications | ForEach-Object {
                [pscustomobject]@{ VirtualPath = $_.VirtualPath; Name = $_.Name; AppPool = $_.AppPool; Folder = $_.Folder }
            })
            Bindings = @($site.Bindings | ForEach-Object {
                [pscustomobject]@{ Protocol = $_.Protocol; Host = $_.Host; Port = $_.Port; BaseUrl = $_.BaseUrl; Certificate = $_.Certificate }
            })
        }
    }
}

function Get-DSCanInstallServiceToSite {
    param([Parameter(Mandatory = $true)][long]$SiteId, [Parameter(Mandatory = $true)][string]$VirtualPath)
    Get-DSCanCreateWebApp -SiteId $SiteId -VirtualPath $VirtualPath
}

function Get-DSInstalledWebApplications {
    # The services are the framework's feature instances that live in an IIS web site.
    foreach ($instance in (Get-DSFrameworkController).FeatureInstances) {
        if ($instance.PSObject.Properties['SiteId'] -and $instance.PSObject.Properties['VirtualPath']) {
            [pscustomobject]@{
                SiteID = $instance.SiteId
                VirtualPath = $instance.VirtualPath
                FriendlyName = $instance.ServiceFriendlyName
                DeployFolder = $instance.InstallPath
            }
        }
    }
}

#endregion

#region Host base URL

function Get-DSHostBaseUrl {
    [pscustomobject]@{
        hostBaseUrl = Get-DSFrameworkProperty -Key $script:HostBaseUrlKey
        siteId = [long](Get-DSFrameworkProperty -Key $script:SiteIdKey)
    }
}

function Set-DSHostBaseUrl {
    param([Parameter(Mandatory = $true)][string]$baseUri, [Parameter(Mandatory = $true)][long]$siteId)
    Set-DSFrameworkProperty -Key $script:HostBaseUrlKey -Value $baseUri
    Set-DSFrameworkProperty -Key $script:SiteIdKey -Value $siteId.ToString()
}

function Remove-DSHostBaseUrl {
    Remove-DSFrameworkProperty -Key $script:HostBaseUrlKey
    Remove-DSFrameworkProperty -Key $script:SiteIdKey
}

function Get-DSSiteIsConfigured {
    [pscustomobject]@{
        IsSiteConfigured = [bool](Get-DSFrameworkProperty -Key $script:HostBaseUrlKey) -and [bool](Get-DSFrameworkProperty -Key $script:SiteIdKey)
    }
}

function Get-DSSuggestedHostBaseUrl {
    param([Parameter(Mandatory = $true)][long]$SiteId)
    # The site's secure binding if it has one, else its first binding, else this machine.
    $bindings = @((Get-DSWebSite -SiteId $SiteId).Bindings | Where-Object { $_.Protocol -in 'http', 'https' })
    $binding = @($bindings | Where-Object { $_.Protocol -eq 'https' }) + $bindings | Select-Object -First 1
    $url = if ($binding) { $binding.BaseUrl } else { 'http://' + [System.Net.Dns]::GetHostEntry('').HostName + '/' }
    [pscustomobject]@{ hostBaseUrl = $url }
}

#endregion

#region Certificates

function Get-DSCertificatesFromDSStore {
    Get-DSCertificate
}

function Get-DSCertificateFromDSStore {
    param([Parameter(Mandatory = $true)][string]$thumbprint)
    Get-DSCertificate -Thumbprint $thumbprint
}

function Add-DSCertificateToDSStore {
    param([Parameter(Mandatory = $true)][System.Security.Cryptography.X509Certificates.X509Certificate2]$certificate)
    Add-DSCertificate -Certificate $certificate
}

function Remove-DSCertificateFromDSStore {
    param([Parameter(Mandatory = $true)][System.Security.Cryptography.X509Certificates.X509Certificate2]$certificate)
    Remove-DSCertificate -Certificate $certificate
}

function New-DeliveryServicesCertificate {
    param([Parameter(Mandatory = $true)][string]$FriendlyName)
    # A self-signed certificate for this machine, valid for five years, kept in the store.
    $machine = [System.Net.Dns]::GetHostEntry('').HostName
    $certificate = New-DSCertificate -X500 "CN=$machine" -FriendlyName $FriendlyName -Expires (Get-Date).AddYears(5) -Store
    $certificate
}

#endregion

#region Plug-ins

function Get-DSPluginEnabledStatus {
    param([Parameter(Mandatory = $true)][string]$pluginName)
    # A plug-in without the value is enabled, as plug-in discovery reads it.
    $value = (Get-ItemProperty -Path "$script:PluginsKey\$pluginName" -Name IsEnabled -ErrorAction SilentlyContinue).IsEnabled
    [pscustomobject]@{ pluginStatus = if ($null -eq $value) { $true } else { [bool]::Parse($value) } }
}

function Set-DSPluginEnabledStatus {
    param([Parameter(Mandatory = $true)][string]$pluginName, [Parameter(Mandatory = $true)][bool]$isEnabled)
    Set-ItemProperty -Path "$script:PluginsKey\$pluginName" -Name IsEnabled -Value $isEnabled.ToString() -Type String
}

#endregion

#region Features

function Remove-DSAllFeatureInstances {
    Remove-DSFeatureInstance -All -Confirm:$false
}

function Remove-DSAllFeatureClasses {
    Uninstall-DSFeatureClass -All -Confirm:$false
}

function Get-DSIsWindowsFeatureInstalled {
    param([Parameter(Mandatory = $true)][string]$featureName)
    (Get-WindowsFeature -Name $featureName).Installed
}

function Add-DSWindowsFeature {
    param([Parameter(Mandatory = $true)][string]$featureName)
    $result = Add-WindowsFeature -Name $featureName
    [pscustomobject]@{ Success = $result.Success; Restart = $result.RestartNeeded.ToString() }
}

function Remove-DSWindowsFeature {
    param([Parameter(Mandatory = $true)][string]$featureName)
    $result = Remove-WindowsFeature -Name $featureName
    [pscustomobject]@{ Success = $result.Success; Restart = $result.RestartNeeded.ToString() }
}

#endregion

Export-ModuleMember -Function Get-DSWebSiteList, Get-DSCanInstallServiceToSite, Get-DSInstalledWebApplications,
    Get-DSHostBaseUrl, Set-DSHostBaseUrl, Remove-DSHostBaseUrl, Get-DSSiteIsConfigured, Get-DSSuggestedHostBaseUrl,
    Get-DSCertificatesFromDSStore, Get-DSCertificateFromDSStore, Add-DSCertificateToDSStore, Remove-DSCertificateFromDSStore,
    New-DeliveryServicesCertificate, Get-DSPluginEnabledStatus, Set-DSPluginEnabledStatus, Remove-DSAllFeatureInstances,
    Remove-DSAllFeatureClasses, Get-DSIsWindowsFeatureInstalled, Add-DSWindowsFeature, Remove-DSWindowsFeature
