# The admin console's Receiver for Web module: the Receiver for Web sites (the framework's web receiver
# instances, 199), the stores they may point at, and their app shortcut settings kept in each site's
# web.config (obrotro.deliveryservices/webReceiver, 218's WebReceiverConfigSection). WebReceiversBL runs these functions through the command runner.

# The framework's cmdlets and the services it installed (the console's shared helpers).
Import-Module (Join-Path $PSScriptRoot 'ServiceConfigurationModule.psm1')

$script:WebReceiverClass = [guid]'d1f86b08-6a5e-4552-b773-ff7a84edd904'
$script:StoreClass = [guid]'879ab142-f796-4d9c-9523-a46848299025'
$script:TrustedUrls = 'obrotro.deliveryservices/webReceiver/serverSettings/appShortcuts/trustedUrls'

$script:Server = 'obrotro.deliveryservices/webReceiver/serverSettings'
$script:Html5 = 'obrotro.deliveryservices/webReceiver/clientSettings/pluginAssistant/html5'
# The store's discovery document, which a site's discovery service address names (174's route).
$script:Discovery = '/discovery'

# The store that a site points at: the address of its discovery service without the discovery route.
function Get-StoreUrl($document) {
    $discovery = $document.SelectSingleNode("/configuration/$script:Server/discoveryService")
    if ($discovery -and $discovery.GetAttribute('url').EndsWith($script:Discovery)) {
        $url = $discovery.GetAttribute('url')
        $url.Substring(0, $url.Length - $script:Discovery.Length)
    } elseif ($discovery) { $discovery.GetAttribute('url') } else { '' }
}

function Get-DSWebReceiversSummary {
    foreach ($site in Get-ServiceInstances $script:WebReceiverClass) {
        $document = [xml](Get-Content -Raw (Join-Path (Get-WebApplication $site).InstallPath 'web.config'))
        $url = Get-ServiceUrl $site
        $method = $document.SelectSingleNode("/configuration/$script:Server/authentication")
        $html5 = $document.SelectSingleNode("/configuration/$script:Html5")
        [pscustomobject](@{ Url = $url; StoreUrl = Get-StoreUrl $document; UseHttps = $url.StartsWith('https:'); IISCertificate = $null
            AuthenticationMode = $(if ($method -and $method.GetAttribute('method')) { $method.GetAttribute('method') } else { 'Auto' })
            InternalAccess = $true; ExternalAccess = $false
            HTML5Configuration = $(if ($html5 -and $html5.GetAttribute('enabled')) { $html5.GetAttribute('enabled') } else { 'Fallback' }) } + (Get-SiteDetails $site))
    }
}

function Get-DSStores {
    foreach ($store in Get-ServiceInstances $script:StoreClass) {
        [pscustomobject]@{ BaseUrl = Get-ServiceUrl $store; FriendlyName = (Get-SiteDetails $store).FriendlyName }
    }
}

# Creates a Receiver for Web site (199's web application) that points at the store.
function Install-DSWebReceiver {
    param([Parameter(Mandatory = $true)][string]$FriendlyName, [Parameter(Mandatory = $true)][long]$SiteId,
        [Parameter(Mandatory = $true)][string]$VirtualPath, [string]$HostBaseUrl, [bool]$UseHttps, [Parameter(Mandatory = $true)][string]$StoreUrl)
    Import-Module (Get-SnapInPath 'Obrotro.DeliveryServices.WebReceiver.Cmdlets')
    $site = Add-DSWebReceiver -SiteId $SiteId -VirtualPath $VirtualPath -AppPool 'Obrotro Delivery Services' -ErrorAction Stop
    Set-DSFeatureInstanceProperty -FeatureInstance $site -Key 'Friendly Name' -Value $FriendlyName
    Update-DSWebReceiverStoreUrl -SiteId $SiteId -VirtualPath $VirtualPath -StoreUrl $StoreUrl
}

function Remove-DSWebReceiver {
    param([Parameter(Mandatory = $true)][long]$SiteId, [Parameter(Mandatory = $true)][string]$VirtualPath)
    Remove-ServiceWebApplication $SiteId $VirtualPath
}

# Removes the sites that point at the store at the web site's virtual path.
function Remove-DSWebReceiverForStore {
    param([Parameter(Mandatory = $true)][long]$SiteId, [Parameter(Mandatory = $true)][string]$StoreVirtualPath)
    $store = Get-ServiceInstance $script:StoreClass $SiteId $StoreVirtualPath
    if (-not $store) { return }
    $storeUrl = Get-ServiceUrl $store
    foreach ($site in Get-DSWebReceiversSummary | Where-Object { $_.StoreUrl -eq $storeUrl }) {
        Remove-ServiceWebApplication $site.SiteId $site.VirtualPath
    }
}

function Update-DSWebReceiverStoreUrl {
    param([Parameter(Mandatory = $true)][long]$SiteId, [Parameter(Mandatory = $true)][string]$VirtualPath, [Parameter(Mandatory = $true)][string]$StoreUrl)
    Edit-ServiceConfiguration $SiteId $VirtualPath {
        param($document)
        (Get-ConfigurationElement $document "$script:Server/discoveryService").SetAttribute('url', $StoreUrl.TrimEnd('/') + $script:Discovery)
    }
}

function Update-DSWebReceiverAuthProtocols {
    param([Parameter(Mandatory = $true)][long]$SiteId, [Parameter(Mandatory = $true)][string]$VirtualPath,
        [Parameter(Mandatory = $true)][ValidateSet('Auto', 'Explicit', 'AGSSO')][string]$AuthenticationMode)
    Edit-ServiceConfiguration $SiteId $VirtualPath {
        param($document)
        (Get-ConfigurationElement $document "$script:Server/authentication").SetAttribute('method', $AuthenticationMode)
    }
}

function Update-DSWebReceiverHTML5Config {
    param([Parameter(Mandatory = $true)][long]$SiteId, [Parameter(Mandatory = $true)][string]$VirtualPath,
        [Parameter(Mandatory = $true)][ValidateSet('Off', 'Fallback', 'Always')][string]$HTML5Set)
    Edit-ServiceConfiguration $SiteId $VirtualPath { param($document) (Get-ConfigurationElement $document $script:Html5).SetAttribute('enabled', $HTML5Set) }
}

# The page that app shortcuts are made on: the site itself.
function Get-DSAppShortcutsViewUrl {
    param([Parameter(Mandatory = $true)][long]$SiteId, [Parameter(Mandatory = $true)][string]$VirtualPath)
    [pscustomobject]@{ AppShortcutsViewUrl = Get-ServiceUrl (Get-ServiceInstance $script:WebReceiverClass $SiteId $VirtualPath) }
}

# The sites that point at the store trust its gateways' addresses for app shortcuts.
function Update-DSAppShortcutGatewaysUrl {
    param([Parameter(Mandatory = $true)][long]$StoreSiteId, [Parameter(Mandatory = $true)][string]$StoreVirtualPath)
    $store = Get-ServiceInstance $script:StoreClass $StoreSiteId $StoreVirtualPath
    $storeUrl = Get-ServiceUrl $store
    $gateways = @((Read-ServiceConfiguration $StoreSiteId $StoreVirtualPath).SelectNodes('/configuration/obrotro.deliveryservices/resourcesGateways/gateways/add') |
        ForEach-Object { $_.GetAttribute('address') } | Where-Object { $_ })
    foreach ($site in Get-DSWebReceiversSummary | Where-Object { $_.StoreUrl -eq $storeUrl }) {
        Edit-ServiceConfiguration $site.SiteId $site.VirtualPath {
            param($document)
            $urls = Get-ConfigurationElement $document "$script:Server/appShortcuts/gatewayUrls"
            $urls.RemoveAll()
            foreach ($url in $gateways) { $urls.AppendChild($document.CreateElement('add')).SetAttribute('url', $url) }
        }
    }
}

function Get-DSAppShortcutsTrustedUrls {
    param([Parameter(Mandatory = $true)][long]$SiteId, [Parameter(Mandatory = $true)][string]$VirtualPath)
    $document = Read-ServiceConfiguration $SiteId $VirtualPath
    [pscustomobject]@{ TrustedUrls = @((Get-ConfigurationElement $document $script:TrustedUrls).SelectNodes('add') | ForEach-Object { $_.GetAttribute('url') }) }
}

function Set-DSAppShortcutsTrustedUrls {
    param([Parameter(Mandatory = $true)][long]$SiteId, [Parameter(Mandatory = $true)][string]$VirtualPath,
        [AllowEmptyCollection()][string[]]$TrustedUrls = @(), [bool]$ToAppend)
    Edit-ServiceConfiguration $SiteId $VirtualPath {
        param($document)
        $list = Get-ConfigurationElement $document $script:TrustedUrls
        if (-not $ToAppend) { $list.RemoveAll() }
        foreach ($url in $TrustedUrls) {
            if (-not ($list.SelectNodes('add') | Where-Object { $_.GetAttribute('url') -eq $url })) {
                $list.AppendChild($document.CreateElement('add')).SetAttribute('url', $url)
            }
        }
    }
}

function Remove-DSAppShortcutsTrustedUrls {
    param([Parameter(Mandatory = $true)][long]$SiteId, [Parameter(Mandatory = $true)][string]$VirtualPath,
        [AllowEmptyCollection()][string[]]$TrustedUrlsToRemove = @())
    Edit-ServiceConfiguration $SiteId $VirtualPath {
        param($document)
        (Get-ConfigurationElement $document $script:TrustedUrls).SelectNodes('add') | Where-Object { $TrustedUrlsToRemove -contains $_.GetAttribute('url') } |
            ForEach-Object { $null = $_.ParentNode.RemoveChild($_) }
    }
}

Export-ModuleMember -Function Get-DSWebReceiversSummary, Get-DSStores, Install-DSWebReceiver, Remove-DSWebReceiver, Remove-DSWebReceiverForStore,
    Update-DSWebReceiverStoreUrl, Update-DSWebReceiverAuthProtocols, Update-DSWebReceiverHTML5Config, Get-DSAppShortcutsViewUrl,
    Update-DSAppShortcutGatewaysUrl, Get-DSAppShortcutsTrustedUrls, Set-DSAppShortcutsTrustedUrls, Remove-DSAppShortcutsTrustedUrls
