# The admin console's service records module: a store's service record feature (175) and what its
# discovery document says (the store's service record and the endpoints documents of the store and of
# its authentication service), kept in the store's web.config section obrotro.deliveryservices/discovery
# (241's DiscoverySection). StoreServiceRecordBL runs these functions through the command runner.

# The framework's cmdlets and the services it installed (the console's shared helpers).
Import-Module (Join-Path $PSScriptRoot 'ServiceConfigurationModule.psm1')

function Install-DSStoreServiceRecordFeature {
    param([Parameter(Mandatory = $true)][long]$siteId, [Parameter(Mandatory = $true)][string]$virtualPath)
    Import-Module (Get-SnapInPath 'Obrotro.DeliveryServices.StoreServiceRecordFeature.Installer')
    $null = Add-StoreServiceRecordFeature -SiteId $siteId -VirtualPath $virtualPath -ErrorAction Stop
}

function Set-DiscoveryAttribute([long]$SiteId, [string]$VirtualPath, [string]$Name, [string]$Value) {
    Edit-ServiceConfiguration $SiteId $VirtualPath {
        param($document)
        (Get-ConfigurationElement $document 'obrotro.deliveryservices/discovery').SetAttribute($Name, $Value)
    }
}

function Set-DSStoreServiceRecord {
    param([Parameter(Mandatory = $true)][long]$StoreServiceSiteId, [Parameter(Mandatory = $true)][string]$StoreServiceVirtualPath,
        [AllowEmptyString()][string]$ServiceRecord)
    Set-DiscoveryAttribute $StoreServiceSiteId $StoreServiceVirtualPath 'serviceRecord' $ServiceRecord
}

function Set-DSStoreStoreEndpoint {
    param([Parameter(Mandatory = $true)][long]$StoreServiceSiteId, [Parameter(Mandatory = $true)][string]$StoreServiceVirtualPath,
        [AllowEmptyString()][string]$StoreEndpoint)
    Set-DiscoveryAttribute $StoreServiceSiteId $StoreServiceVirtualPath 'storeendpoint' $StoreEndpoint
}

function Set-DSStoreAuthEndpoint {
    param([Parameter(Mandatory = $true)][long]$StoreServiceSiteId, [Parameter(Mandatory = $true)][string]$StoreServiceVirtualPath,
        [AllowEmptyString()][string]$AuthEndpoint)
    Set-DiscoveryAttribute $StoreServiceSiteId $StoreServiceVirtualPath 'authendpoint' $AuthEndpoint
}

# The properties of the first instance of the feature class of that name, by key.
function Get-DSFeatureInstanceProperties {
    param([Parameter(Mandatory = $true)][string]$FeatureName, [AllowEmptyCollection()][string[]]$Properties = @())
    $instance = (Get-DSFrameworkController).FeatureInstances | Where-Object { $_.FeatureClass.Name -eq $FeatureName } | Select-Object -First 1
    $values = @{}
    if ($instance) {
        foreach ($key in $Properties) { $values[$key] = Get-DSFeatureInstanceProperty -FeatureInstance $instance -Key $key -ErrorAction SilentlyContinue }
    }
    [pscustomobject]@{ FeatureProperties = $values }
}

Export-ModuleMember -Function Install-DSStoreServiceRecordFeature, Set-DSStoreServiceRecord, Set-DSStoreStoreEndpoint, Set-DSStoreAuthEndpoint,
    Get-DSFeatureInstanceProperties
