# The admin console's Receiver for Web module: the Receiver for Web sites (the framework's web receiver
# instances, 199), the stores they may point at, and their app shortcut settings kept in each site's
# web.config (obrotro.deliveryservices/webReceiver, 218's WebReceiverConfigSection). WebReceiversBL runs these functions through the command runner.

# The framework's cmdlets and the services it installed (the console's shared helpers).
Import-Module (Join-Path $PSScriptRoot 'ServiceConfigurationModule.psm1')

$script:WebReceiverClass = [guid]'d1f86b08-6a5e-4552-b773-ff7a84edd904'
$script:StoreClass = [guid]'879ab142-f796-4d9c-9523-a46848299025'
$script:TrustedUrls = 'obrotro.deliveryservices/webReceiver/serverSettings/appShortcuts/trustedUrls'

function Get-DSWebReceiversSummary {
    foreach ($site in Get-ServiceInstances $script:WebReceiverClass) {
        [pscustomobject](@{ Url = "$($site.VirtualPath)"; StoreUrl = ''; UseHttps = $false; IISCertificate = $null; AuthenticationMode = 'Auto'
            InternalAccess = $true; ExternalAccess = $false; HTML5Configuration = 'Off' } + (Get-SiteDetails $site))
    }
}

function Get-DSStores {
    foreach ($store in Get-ServiceInstances $script:StoreClass) {
        [pscustomobject]@{ BaseUrl = "$($store.VirtualPath)"; FriendlyName = $store.VirtualPath.Trim('/') }
    }
}

function Get-DSAppShortcutsTrustedUrls {
    param([Parameter(Mandatory = $true)][long]$SiteId, [Parameter(Mandatory = $true)][string]$VirtualPath)
    $document = [xml](Get-Content -Raw (Get-ServiceConfigurationPath $SiteId $VirtualPath))
    [pscustomobject]@{ TrustedUrls = @((Get-ConfigurationElement $document $script:TrustedUrls).SelectNodes('add') | ForEach-Object { $_.GetAttribute('url') }) }
}

function Set-DSAppShortcutsTrustedUrls {
    param([Parameter(Mandatory = $true)][long]$SiteId, [Parameter(Mandatory = $true)][string]$VirtualPath,
        [AllowEmptyCollection()][string[]]$TrustedUrls = @(), [bool]$ToAppend)
    $path = Get-ServiceConfigurationPath $SiteId $VirtualPath
    $document = [xml](Get-Content -Raw $path)
    $list = Get-ConfigurationElement $document $script:TrustedUrls
    if (-not $ToAppend) { $list.RemoveAll() }
    foreach ($url in $TrustedUrls) {
        if (-not ($list.SelectNodes('add') | Where-Object { $_.GetAttribute('url') -eq $url })) {
            $list.AppendChild($document.CreateElement('add')).SetAttribute('url', $url)
        }
    }
    $document.Save($path)
}

function Remove-DSAppShortcutsTrustedUrls {
    param([Parameter(Mandatory = $true)][long]$SiteId, [Parameter(Mandatory = $true)][string]$VirtualPath,
        [AllowEmptyCollection()][string[]]$TrustedUrlsToRemove = @())
    $path = Get-ServiceConfigurationPath $SiteId $VirtualPath
    $document = [xml](Get-Content -Raw $path)
    (Get-ConfigurationElement $document $script:TrustedUrls).SelectNodes('add') | Where-Object { $TrustedUrlsToRemove -contains $_.GetAttribute('url') } |
        ForEach-Object { $null = $_.ParentNode.RemoveChild($_) }
    $document.Save($path)
}

Export-ModuleMember -Function Get-DSWebReceiversSummary, Get-DSStores, Get-DSAppShortcutsTrustedUrls, Set-DSAppShortcutsTrustedUrls,
    Remove-DSAppShortcutsTrustedUrls
