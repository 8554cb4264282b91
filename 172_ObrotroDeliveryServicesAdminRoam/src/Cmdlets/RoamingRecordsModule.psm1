# The admin console's roaming records module: the gateways and beacons that the roaming service
# (the roaming feature, 160) offers its clients, kept in its web.config section
# obrotro.deliveryservices/roamingRecords (161's RoamingRecordsSection). RoamingBL runs these
# functions through the command runner.

# The framework's cmdlets, from the snap-in assembly beside the console's assemblies.
if (-not (Get-Command Get-DSFrameworkController -ErrorAction SilentlyContinue)) {
    Import-Module (Join-Path (Split-Path $PSScriptRoot) 'Obrotro.DeliveryServices.Framework.Commands.dll')
}

# The console's shared helpers (services' web applications and web.config elements).
Import-Module (Join-Path $PSScriptRoot 'ServiceConfigurationModule.psm1')

# The roaming feature class (160's RoamingFeatureInstance).
$script:RoamingClass = [guid]'0807e4e3-dbf1-448b-8ae8-70b12913f7db'

# The roaming service's feature instance, or $null when none is installed.
function Get-RoamingService {
    $controller = Get-DSFrameworkController
    $controller.FeatureInstances | Where-Object { $_.ClassType -eq $script:RoamingClass } | Select-Object -First 1
}

# The web.config that holds the roaming records: the roaming service's own, or its web application's.
function Get-RoamingConfigurationPath {
    $service = Get-RoamingService
    if (-not $service) {
        throw 'No roaming service is installed.'
    }
    $path = if ($service.PSObject.Properties['InstallPath'] -and $service.InstallPath) { $service.InstallPath } else {
        ((Get-DSFrameworkController).FeatureInstances | Where-Object { $_.Id -eq $service.ParentInstance }).InstallPath
    }
    Join-Path $path 'web.config'
}

# The roamingRecords element (created when missing) and the document to save it in.
function Get-RoamingRecords {
    $path = Get-RoamingConfigurationPath
    $document = [xml](Get-Content -Raw $path)
    [pscustomobject]@{ Path = $path; Document = $document; Records = Get-ConfigurationElement $document 'obrotro.deliveryservices/roamingRecords' }
}

# The child element of $parent named $name, created when missing.
function Get-Child($parent, [string]$name) {
    $child = $parent.SelectSingleNode($name)
    if (-not $child) {
        $child = $parent.AppendChild($parent.OwnerDocument.CreateElement($name))
    }
    $child
}

function New-Beacon($document, [string]$id, [string]$address) {
    $beacon = $document.CreateElement('beacon')
    $beacon.SetAttribute('id', $id)
    $location = $beacon.AppendChild($document.CreateElement('location'))
    $location.SetAttribute('path', $address)
    $beacon
}

# A beacon as the console reads it (Utilities.ExtractBeacon): ID and Address.
function ConvertTo-Beacon($element) {
    [pscustomobject]@{ ID = $element.GetAttribute('id'); Address = $element.SelectSingleNode('location').GetAttribute('path') }
}

# The beacon's id: the one it has, else a new one.
function Get-BeaconId($beacon) {
    if ($beacon.ID) { $beacon.ID } else { [guid]::NewGuid().ToString() }
}

function Set-Beacons([string]$list, $beacons) {
    $roaming = Get-RoamingRecords
    $element = Get-Child (Get-Child $roaming.Records 'beacons') $list
    $element.RemoveAll()
    foreach ($beacon in @($beacons)) {
        $null = $element.AppendChild((New-Beacon $roaming.Document (Get-BeaconId $beacon) $beacon.Address))
    }
    $roaming.Document.Save($roaming.Path)
}

function Get-DSGlobalBeacons {
    param([Parameter(Mandatory = $true)][ValidateSet('Internal', 'External')][string]$BeaconType)
    $beacons = @()
    if (Get-RoamingService) {
        $list = (Get-RoamingRecords).Records.SelectSingleNode("beacons/$($BeaconType.ToLowerInvariant())")
        if ($list) {
            $beacons = @($list.SelectNodes('beacon') | ForEach-Object { ConvertTo-Beacon $_ })
        }
    }
    [pscustomobject]@{ Beacons = $beacons }
}

function Set-DSGlobalInternalBeacon {
    param([string]$BeaconId, [Parameter(Mandatory = $true)][string]$BeaconAddress)
    Set-Beacons 'internal' ([pscustomobject]@{ ID = $BeaconId; Address = $BeaconAddress })
}

function Set-DSGlobalExternalBeacons {
    param([Parameter(Mandatory = $true)][AllowEmptyCollection()]$Beacons)
    Set-Beacons 'external' $Beacons
}

function Add-DSGlobalExternalBeacon {
    param([string]$BeaconId, [Parameter(Mandatory = $true)][string]$BeaconAddress)
    $existing = @((Get-DSGlobalBeacons -BeaconType External).Beacons)
    Set-Beacons 'external' ($existing + [pscustomobject]@{ ID = $BeaconId; Address = $BeaconAddress })
}

# Each gateway's address becomes an external beacon, unless one has it already.
function Add-DSGlobalExternalBeaconsFromGateways {
    param([Parameter(Mandatory = $true)]$Gateways)
    $existing = @((Get-DSGlobalBeacons -BeaconType External).Beacons)
    $added = @($Gateways | Where-Object { $address = $_.Address; -not ($existing | Where-Object { $_.Address -eq $address }) } |
        ForEach-Object { [pscustomobject]@{ ID = $null; Address = $_.Address } })
    Set-Beacons 'external' ($existing + $added)
}

# A gateway as the console reads it (Utilities.ExtractGateway).
function ConvertTo-Gateway($element) {
    $locations = { param($name) $element.SelectNodes("$name/location") | ForEach-Object { $_.GetAttribute('path') } }
    $auth = $element.GetAttribute('auth')
    [pscustomobject]@{
        ID = $element.GetAttribute('id'); Name = $element.GetAttribute('name'); Default = $element.GetAttribute('default') -eq 'true'
        AccessGatewayVersion = $element.GetAttribute('version'); Logon = $(if ($auth) { $auth } else { 'None' })
        SmartCardFallback = $(if ($element.GetAttribute('smartcardfallback')) { $element.GetAttribute('smartcardfallback') } else { 'None' })
        Address = $element.SelectSingleNode('location').GetAttribute('path')
        DeploymentType = $(if ($element.GetAttribute('deployment')) { $element.GetAttribute('deployment') } else { 'Appliance' })
        CallbackURL = $element.GetAttribute('callbackurl'); IPAddress = $element.GetAttribute('ipaddress')
        SessionReliability = $element.GetAttribute('sessionreliability') -eq 'true'
        RequestTicketTwoSTA = $element.GetAttribute('requesttickettwosta') -eq 'true'
        ClusterNodes = @(& $locations 'clusternodes')
        SilentAuthenticationURLs = @(& $locations 'silentauthenticationurls')
        SecureTicketAuthorityURLs = @(& $locations 'secureticketauthorityurls')
    }
}

function Get-DSGlobalGateways {
    $gateways = @()
    if (Get-RoamingService) {
        $gateways = @((Get-RoamingRecords).Records.SelectNodes('gateways/gateway') | ForEach-Object { ConvertTo-Gateway $_ })
    }
    [pscustomobject]@{ Gateways = $gateways }
}

# Writes a gateway element from the console's settings; lists are written only when given.
function Set-Gateway($roaming, $element, [hashtable]$settings) {
    $document = $roaming.Document
    foreach ($attribute in 'id', 'name', 'version', 'auth', 'smartcardfallback', 'deployment', 'callbackurl', 'ipaddress', 'edition', 'rwmode') {
        if ($settings.ContainsKey($attribute) -and $null -ne $settings[$attribute]) { $element.SetAttribute($attribute, [string]$settings[$attribute]) }
    }
    foreach ($attribute in 'default', 'sessionreliability', 'requesttickettwosta') {
        if ($settings.ContainsKey($attribute)) { $element.SetAttribute($attribute, ([bool]$settings[$attribute]).ToString().ToLowerInvariant()) }
    }
    if ($settings.ContainsKey('address')) {
        (Get-Child $element 'location').SetAttribute('path', $settings['address'])
    }
    foreach ($list in 'clusternodes', 'silentauthenticationurls', 'secureticketauthorityurls') {
        if ($settings.ContainsKey($list)) {
            $listElement = Get-Child $element $list
            $listElement.RemoveAll()
            foreach ($path in @($settings[$list] | Where-Object { $_ })) {
                $location = $listElement.AppendChild($document.CreateElement('location'))
                $location.SetAttribute('path', [string]$path)
            }
        }
    }
}

# Adds a gateway; its name must be new and a default gateway takes the default from the others.
function Add-Gateway([hashtable]$settings) {
    $roaming = Get-RoamingRecords
    $gateways = Get-Child $roaming.Records 'gateways'
    if ($gateways.SelectNodes('gateway') | Where-Object { $_.GetAttribute('name') -eq $settings['name'] }) {
        throw "A gateway named '$($settings['name'])' already exists."
    }
    if (-not $settings['id']) { $settings['id'] = [guid]::NewGuid().ToString() }
    if ($settings['default']) {
        $gateways.SelectNodes('gateway') | ForEach-Object { $_.SetAttribute('default', 'false') }
    }
    $element = $gateways.AppendChild($roaming.Document.CreateElement('gateway'))
    Set-Gateway $roaming $element $settings
    $roaming.Document.Save($roaming.Path)
}

function Add-DSGlobalV5Gateway {
    param([string]$Id, [Parameter(Mandatory = $true)][string]$Name, [Parameter(Mandatory = $true)][string]$Address, [bool]$IsDefault,
        [string]$DeploymentType = 'Appliance', [string]$CallbackUrl, [bool]$SessionReliability, [bool]$RequestTicketTwoSTA,
        [string[]]$ClusterNodes, [string[]]$SilentAuthenticationUrls, [string[]]$SecureTicketAuthorityUrls)
    Add-Gateway @{ id = $Id; name = $Name; address = $Address; default = $IsDefault; version = 'Version5x'; edition = 'Enterprise'
        deployment = $DeploymentType; callbackurl = $CallbackUrl; sessionreliability = $SessionReliability; requesttickettwosta = $RequestTicketTwoSTA
        auth = 'Domain'; smartcardfallback = 'None'; clusternodes = $ClusterNodes; silentauthenticationurls = $SilentAuthenticationUrls
        secureticketauthorityurls = $SecureTicketAuthorityUrls }
}

function Add-DSGlobalV9Gateway {
    param([string]$Id, [Parameter(Mandatory = $true)][string]$Name, [Parameter(Mandatory = $true)][string]$Address, [bool]$IsDefault,
        [string]$CallbackUrl, [bool]$SessionReliability, [bool]$RequestTicketTwoSTA, [string[]]$SecureTicketAuthorityUrls,
        [string]$Logon = 'Domain', [string]$SmartCardFallback = 'None', [string]$IPAddress)
    Add-Gateway @{ id = $Id; name = $Name; address = $Address; default = $IsDefault; version = 'Version9x'; edition = 'Advanced'
        deployment = 'Appliance'; callbackurl = $CallbackUrl; sessionreliability = $SessionReliability; requesttickettwosta = $RequestTicketTwoSTA
        auth = $Logon; smartcardfallback = $SmartCardFallback; ipaddress = $IPAddress; secureticketauthorityurls = $SecureTicketAuthorityUrls }
}

function Add-DSGlobalV10Gateway {
    param([string]$Id, [Parameter(Mandatory = $true)][string]$Name, [Parameter(Mandatory = $true)][string]$Address, [bool]$IsDefault,
        [string]$CallbackUrl, [bool]$SessionReliability, [bool]$RequestTicketTwoSTA, [string[]]$SecureTicketAuthorityUrls,
        [string]$Logon = 'Domain', [string]$SmartCardFallback = 'None', [string]$IPAddress)
    Add-Gateway @{ id = $Id; name = $Name; address = $Address; default = $IsDefault; version = 'Version10_0_69_4'; edition = 'Enterprise'
        deployment = 'Appliance'; callbackurl = $CallbackUrl; sessionreliability = $SessionReliability; requesttickettwosta = $RequestTicketTwoSTA
        auth = $Logon; smartcardfallback = $SmartCardFallback; ipaddress = $IPAddress; secureticketauthorityurls = $SecureTicketAuthorityUrls }
}

function Update-DSGlobalGateway {
    param([Parameter(Mandatory = $true)]$Gateway)
    $roaming = Get-RoamingRecords
    $element = $roaming.Records.SelectNodes('gateways/gateway') | Where-Object { $_.GetAttribute('id') -eq $Gateway.ID } | Select-Object -First 1
    if (-not $element) {
        throw "No gateway has the id '$($Gateway.ID)'."
    }
    Set-Gateway $roaming $element @{ name = $Gateway.Name; address = $Gateway.Address; default = $Gateway.Default
        version = $Gateway.AccessGatewayVersion; auth = $Gateway.Logon; smartcardfallback = $Gateway.SmartCardFallback
        deployment = $Gateway.DeploymentType; callbackurl = $Gateway.CallbackURL; ipaddress = $Gateway.IPAddress
        sessionreliability = $Gateway.SessionReliability; requesttickettwosta = $Gateway.RequestTicketTwoSTA
        clusternodes = $Gateway.ClusterNodes; silentauthenticationurls = $Gateway.SilentAuthenticationURLs
        secureticketauthorityurls = $Gateway.SecureTicketAuthorityURLs }
    $roaming.Document.Save($roaming.Path)
}

function Remove-DSGlobalGateway {
    param([Parameter(Mandatory = $true)][string]$GatewayId)
    $Id = $GatewayId
    $roaming = Get-RoamingRecords
    $roaming.Records.SelectNodes('gateways/gateway') | Where-Object { $_.GetAttribute('id') -eq $Id } | ForEach-Object { $null = $_.ParentNode.RemoveChild($_) }
    $roaming.Records.SelectNodes('serviceRecords/serviceRecord/gateways/gateway') | Where-Object { $_.GetAttribute('refId') -eq $Id } |
        ForEach-Object { $null = $_.ParentNode.RemoveChild($_) }
    $roaming.Document.Save($roaming.Path)
}

# The services (service records) that refer to the gateway(s): ServiceRef and Name of each.
function Get-ServicesUsing([scriptblock]$uses) {
    if (-not (Get-RoamingService)) { return }
    (Get-RoamingRecords).Records.SelectNodes('serviceRecords/serviceRecord') | Where-Object { & $uses $_ } |
        ForEach-Object { [pscustomobject]@{ ServiceRef = $_.GetAttribute('serviceRef'); Name = $_.GetAttribute('srName') } }
}

function Get-DSGlobalServicesUsingGateway {
    param([Parameter(Mandatory = $true)][string]$GatewayId)
    Get-ServicesUsing { param($record) $record.SelectNodes('gateways/gateway') | Where-Object { $_.GetAttribute('refId') -eq $GatewayId } }
}

function Get-DSGlobalServicesUsingGateways {
    Get-ServicesUsing { param($record) $record.SelectNodes('gateways/gateway').Count -gt 0 }
}

#region Services (service records)

# A service record as the console reads it (Utilities.ExtractService).
function ConvertTo-Service($element) {
    $beacons = { param($list) @($element.SelectNodes("beacons/$list/beacon") | ForEach-Object { ConvertTo-Beacon $_ }) }
    [pscustomobject]@{
        ServiceRef = $element.GetAttribute('serviceRef'); ID = $element.GetAttribute('srID'); Name = $element.GetAttribute('srName')
        Description = $element.GetAttribute('srDescription'); Address = $element.GetAttribute('srAddress')
        ServiceType = $(if ($element.GetAttribute('srType')) { $element.GetAttribute('srType') } else { 'Store' })
        InternalBeacons = @(& $beacons 'internal'); ExternalBeacons = @(& $beacons 'external')
        GatewayRefs = @($element.SelectNodes('gateways/gateway') | ForEach-Object {
            [pscustomobject]@{ RefId = $_.GetAttribute('refId'); Default = $_.GetAttribute('default') -eq 'true' } })
    }
}

function Get-ServiceRecord($roaming, [string]$ServiceRef) {
    $roaming.Records.SelectNodes('serviceRecords/serviceRecord') | Where-Object { $_.GetAttribute('serviceRef') -eq $ServiceRef } | Select-Object -First 1
}

function Get-DSGlobalServices {
    $services = @()
    if (Get-RoamingService) {
        $services = @((Get-RoamingRecords).Records.SelectNodes('serviceRecords/serviceRecord') | ForEach-Object { ConvertTo-Service $_ })
    }
    [pscustomobject]@{ Services = $services }
}

function Get-DSGlobalService {
    param([Parameter(Mandatory = $true)][string]$ServiceRef)
    if (Get-RoamingService) {
        $record = Get-ServiceRecord (Get-RoamingRecords) $ServiceRef
        if ($record) { ConvertTo-Service $record }
    }
}

function Add-DSGlobalService {
    param([Parameter(Mandatory = $true)][string]$ServiceRef, [Parameter(Mandatory = $true)][string]$ServiceId, [string]$ServiceDescription,
        [Parameter(Mandatory = $true)][string]$ServiceName, [Parameter(Mandatory = $true)][string]$ServiceAddress,
        [ValidateSet('Store', 'VPN', 'MerchandisingServer')][string]$ServiceType = 'Store')
    $roaming = Get-RoamingRecords
    if (Get-ServiceRecord $roaming $ServiceRef) {
        throw "A service with the reference '$ServiceRef' already exists."
    }
    $record = (Get-Child $roaming.Records 'serviceRecords').AppendChild($roaming.Document.CreateElement('serviceRecord'))
    foreach ($attribute in @{ serviceRef = $ServiceRef; srID = $ServiceId; srName = $ServiceName; srDescription = $ServiceDescription
        srAddress = $ServiceAddress; srType = $ServiceType }.GetEnumerator()) {
        $record.SetAttribute($attribute.Key, [string]$attribute.Value)
    }
    $roaming.Document.Save($roaming.Path)
}

# Writes the service's settings and beacons onto its record; answers whether there was a record.
function Update-DSGlobalService {
    param([Parameter(Mandatory = $true)]$Service)
    $roaming = Get-RoamingRecords
    $record = Get-ServiceRecord $roaming $Service.ServiceRef
    if ($record) {
        foreach ($attribute in @{ srID = $Service.ID; srName = $Service.Name; srDescription = $Service.Description; srAddress = $Service.Address
            srType = $Service.ServiceType }.GetEnumerator()) {
            if ($null -ne $attribute.Value) { $record.SetAttribute($attribute.Key, [string]$attribute.Value) }
        }
        foreach ($list in @{ internal = $Service.InternalBeacons; external = $Service.ExternalBeacons }.GetEnumerator()) {
            $element = Get-Child (Get-Child $record 'beacons') $list.Key
            $element.RemoveAll()
            foreach ($beacon in @($list.Value | Where-Object { $_ })) {
                $null = $element.AppendChild((New-Beacon $roaming.Document (Get-BeaconId $beacon) $beacon.Address))
            }
        }
        $roaming.Document.Save($roaming.Path)
    }
    [pscustomobject]@{ Updated = [bool]$record }
}

# Removes the services (by id) and the accounts' references to them.
function Remove-ServiceRecords($roaming, [scriptblock]$Match) {
    foreach ($record in @($roaming.Records.SelectNodes('serviceRecords/serviceRecord') | Where-Object { & $Match $_ })) {
        $serviceRef = $record.GetAttribute('serviceRef')
        $null = $record.ParentNode.RemoveChild($record)
        $roaming.Records.SelectNodes('accounts/account/annotatedServices/annotatedServiceRecord') | Where-Object { $_.GetAttribute('serviceRef') -eq $serviceRef } |
            ForEach-Object { $null = $_.ParentNode.RemoveChild($_) }
    }
    $roaming.Document.Save($roaming.Path)
}

function Remove-DSGlobalService {
    param([Parameter(Mandatory = $true)][string]$ServiceId)
    Remove-ServiceRecords (Get-RoamingRecords) { param($record) $record.GetAttribute('srID') -eq $ServiceId }
}

# A store's reference: its web site and virtual path, as its web application names it (ServiceRef).
function Remove-DSStoreFromGlobalServicesAndAccounts {
    param([Parameter(Mandatory = $true)][long]$StoreSiteId, [Parameter(Mandatory = $true)][string]$StoreVirtualPath)
    if (-not (Get-RoamingService)) { return }
    $serviceRef = '{0}_{1}' -f $StoreSiteId, $StoreVirtualPath.Replace('/', '_')
    Remove-ServiceRecords (Get-RoamingRecords) { param($record) $record.GetAttribute('serviceRef') -eq $serviceRef }
}

# The gateways that the service's users connect through; the first default one is the default.
function Set-DSGlobalServiceGateways {
    param([Parameter(Mandatory = $true)][string]$ServiceRef, [AllowEmptyCollection()]$Gateways = @())
    $roaming = Get-RoamingRecords
    $record = Get-ServiceRecord $roaming $ServiceRef
    if (-not $record) {
        throw "No service has the reference '$ServiceRef'."
    }
    $list = Get-Child $record 'gateways'
    $list.RemoveAll()
    foreach ($gateway in @($Gateways)) {
        $reference = $list.AppendChild($roaming.Document.CreateElement('gateway'))
        $reference.SetAttribute('refId', $gateway.ID)
        $reference.SetAttribute('default', ([bool]$gateway.Default).ToString().ToLowerInvariant())
    }
    $roaming.Document.Save($roaming.Path)
}

#endregion

#region Accounts

function ConvertTo-Metadata($element) {
    [pscustomobject]@{
        Plugins = @(if ($element) { $element.SelectNodes('plugins/plugin') | ForEach-Object { $_.GetAttribute('name') } })
        TrustSettings = @(if ($element) { $element.SelectNodes('trustSettings/trustSetting') | ForEach-Object {
            [pscustomobject]@{ Name = $_.GetAttribute('name'); Value = $_.GetAttribute('value') } } })
        SimpleProperties = @(if ($element) { $element.SelectNodes('properties/property') | ForEach-Object {
            [pscustomobject]@{ Name = $_.GetAttribute('name'); Value = $_.GetAttribute('value') } } })
    }
}

# An account as the console reads it (Utilities.ExtractAccount).
function ConvertTo-Account($element) {
    $setting = { param($name, $default) if ($element.GetAttribute($name)) { $element.GetAttribute($name) } else { $default } }
    [pscustomobject]@{
        Id = $element.GetAttribute('id'); Name = $element.GetAttribute('name'); Description = $element.GetAttribute('description')
        Published = (& $setting 'published' 'true') -eq 'true'; UpdaterType = & $setting 'updaterType' 'None'
        RemoteAccessType = & $setting 'remoteAccessType' 'None'; Metadata = ConvertTo-Metadata $element.SelectSingleNode('metadata')
        AnnotatedServices = @($element.SelectNodes('annotatedServices/annotatedServiceRecord') | ForEach-Object {
            [pscustomobject]@{ ServiceRef = $_.GetAttribute('serviceRef'); Metadata = ConvertTo-Metadata $_.SelectSingleNode('metadata') } })
    }
}

function Set-Metadata($document, $parent, $metadata) {
    $parent.SelectNodes('metadata') | ForEach-Object { $null = $parent.RemoveChild($_) }
    if (-not $metadata) { return }
    $element = $parent.AppendChild($document.CreateElement('metadata'))
    $plugins = $element.AppendChild($document.CreateElement('plugins'))
    foreach ($plugin in @($metadata.Plugins | Where-Object { $_ })) { $plugins.AppendChild($document.CreateElement('plugin')).SetAttribute('name', [string]$plugin) }
    foreach ($list in @{ trustSettings = 'trustSetting', $metadata.TrustSettings; properties = 'property', $metadata.SimpleProperties }.GetEnumerator()) {
        $listElement = $element.AppendChild($document.CreateElement($list.Key))
        foreach ($item in @($list.Value[1] | Where-Object { $_ })) {
            $itemElement = $listElement.AppendChild($document.CreateElement($list.Value[0]))
            $itemElement.SetAttribute('name', [string]$item.Name)
            $itemElement.SetAttribute('value', [string]$item.Value)
        }
    }
}

function Set-Account($document, $element, $account) {
    $element.RemoveAll()
    foreach ($attribute in @{ id = $account.Id; name = $account.Name; description = $account.Description; updaterType = $account.UpdaterType
        remoteAccessType = $account.RemoteAccessType }.GetEnumerator()) {
        if ($null -ne $attribute.Value) { $element.SetAttribute($attribute.Key, [string]$attribute.Value) }
    }
    $element.SetAttribute('published', ([bool]$account.Published).ToString().ToLowerInvariant())
    $services = $element.AppendChild($document.CreateElement('annotatedServices'))
    foreach ($service in @($account.AnnotatedServices | Where-Object { $_ })) {
        $record = $services.AppendChild($document.CreateElement('annotatedServiceRecord'))
        $record.SetAttribute('serviceRef', $service.ServiceRef)
        Set-Metadata $document $record $service.MetaData
    }
    Set-Metadata $document $element $account.MetaData
}

function Get-DSGlobalAccounts {
    $accounts = @()
    if (Get-RoamingService) {
        $accounts = @((Get-RoamingRecords).Records.SelectNodes('accounts/account') | ForEach-Object { ConvertTo-Account $_ })
    }
    [pscustomobject]@{ Accounts = $accounts }
}

function Get-DSGlobalAccount {
    param([Parameter(Mandatory = $true)][string]$AccountId)
    if (Get-RoamingService) {
        (Get-RoamingRecords).Records.SelectNodes('accounts/account') | Where-Object { $_.GetAttribute('id') -eq $AccountId } |
            Select-Object -First 1 | ForEach-Object { ConvertTo-Account $_ }
    }
}

function Set-DSGlobalAccounts {
    param([Parameter(Mandatory = $true)][AllowEmptyCollection()]$Accounts)
    $roaming = Get-RoamingRecords
    $list = Get-Child $roaming.Records 'accounts'
    $list.RemoveAll()
    foreach ($account in @($Accounts)) {
        Set-Account $roaming.Document $list.AppendChild($roaming.Document.CreateElement('account')) $account
    }
    $roaming.Document.Save($roaming.Path)
}

function Update-DSGlobalAccount {
    param([Parameter(Mandatory = $true)]$Account)
    $roaming = Get-RoamingRecords
    $element = $roaming.Records.SelectNodes('accounts/account') | Where-Object { $_.GetAttribute('id') -eq $Account.Id } | Select-Object -First 1
    if (-not $element) {
        throw "No account has the id '$($Account.Id)'."
    }
    Set-Account $roaming.Document $element $Account
    $roaming.Document.Save($roaming.Path)
}

# Changes the accounts that offer the service.
function Edit-ServiceAccounts([string]$ServiceRef, [scriptblock]$Change) {
    $roaming = Get-RoamingRecords
    $accounts = @($roaming.Records.SelectNodes('accounts/account') | Where-Object {
        $_.SelectNodes('annotatedServices/annotatedServiceRecord') | Where-Object { $_.GetAttribute('serviceRef') -eq $ServiceRef } })
    foreach ($account in $accounts) {
        $metadata = $account.SelectSingleNode('metadata')
        if (-not $metadata) { $metadata = $account.AppendChild($roaming.Document.CreateElement('metadata')) }
        $null = & $Change $roaming.Document $account $metadata
    }
    $roaming.Document.Save($roaming.Path)
}

function Set-AccountProperty($document, $metadata, [string]$Name, [string]$Value) {
    $properties = Get-Child $metadata 'properties'
    $properties.SelectNodes('property') | Where-Object { $_.GetAttribute('name') -eq $Name } | ForEach-Object { $null = $properties.RemoveChild($_) }
    if ($Value) {
        $property = $properties.AppendChild($document.CreateElement('property'))
        $property.SetAttribute('name', $Name)
        $property.SetAttribute('value', $Value)
    }
}

# The merchandising server that a Receiver gets its updates from, an account property.
$script:MerchandisingServerProperty = 'MerchandisingServerUrl'

function Set-DSGlobalAccountNoReceiverUpdates {
    param([Parameter(Mandatory = $true)][string]$ServiceRef)
    Edit-ServiceAccounts $ServiceRef {
        param($document, $account, $metadata)
        $account.SetAttribute('updaterType', 'None')
        Set-AccountProperty $document $metadata $script:MerchandisingServerProperty $null
    }
}

function Set-DSGlobalAccountReceiverMerchandisingServerUpdates {
    param([Parameter(Mandatory = $true)][string]$ServiceRef, [Parameter(Mandatory = $true)][string]$MerchandisingServerUpdaterUrl)
    Edit-ServiceAccounts $ServiceRef {
        param($document, $account, $metadata)
        $account.SetAttribute('updaterType', 'MerchandisingServer')
        Set-AccountProperty $document $metadata $script:MerchandisingServerProperty $MerchandisingServerUpdaterUrl
    }
}

function Set-DSGlobalAccountReceiverObrotroUpdates {
    param([Parameter(Mandatory = $true)][string]$ServiceRef, [AllowEmptyCollection()][string[]]$Plugins = @())
    Edit-ServiceAccounts $ServiceRef {
        param($document, $account, $metadata)
        $account.SetAttribute('updaterType', 'Obrotro')
        Set-AccountProperty $document $metadata $script:MerchandisingServerProperty $null
        $list = Get-Child $metadata 'plugins'
        $list.RemoveAll()
        foreach ($plugin in $Plugins) { $list.AppendChild($document.CreateElement('plugin')).SetAttribute('name', $plugin) }
    }
}

function Set-DSGlobalAccountRemoteAccess {
    param([Parameter(Mandatory = $true)][string]$ServiceRef, [Parameter(Mandatory = $true)][ValidateSet('None', 'StoresOnly', 'FullVPN')][string]$RemoteAccessType)
    Edit-ServiceAccounts $ServiceRef { param($document, $account) $account.SetAttribute('remoteAccessType', $RemoteAccessType) }
}

#endregion

#region The roaming service

$script:AGDiscoverClass = [guid]'f604acd2-dba2-4ea9-9f30-b12a5fdfad32'
# The roaming service's own token service.
$script:TokenServiceId = 'roaming'

function Get-DSRoamingServiceSummary {
    $service = Get-RoamingService
    if ($service) {
        $document = [xml](Get-Content -Raw (Get-RoamingConfigurationPath))
        $signing = $document.SelectSingleNode('/configuration/obrotro.deliveryservices/tokenManager/tokenServices/add/relyingParties')
        $url = Get-ServiceUrl $service
        [pscustomobject](@{ Url = $url; ServiceId = "$($service.Id)"; ServiceTokenCertificate = $null; IISCertificate = $null
            ServiceTokenCertificateId = $(if ($signing) { $signing.GetAttribute('signingId') }); UseHttps = $url.StartsWith('https:') } + (Get-SiteDetails $service))
    }
}

# Creates the roaming service unless there is one; answers whether it was created.
function Install-DSRoamingFeature {
    param([Parameter(Mandatory = $true)][long]$SiteId, [Parameter(Mandatory = $true)][string]$VirtualPath, [string]$HostBaseUrl,
        [string]$AllowedAudience, [bool]$UseHttps)
    if (Get-RoamingService) { return $false }
    Import-Module (Get-SnapInPath 'Obrotro.DeliveryServices.RoamingFeature.Installer')
    $null = New-ServiceWebApplication $SiteId $VirtualPath 'Roaming Service'
    $null = Add-DSRoaming -SiteId $SiteId -VirtualPath $VirtualPath -ErrorAction Stop
    if ($AllowedAudience) {
        Edit-ServiceConfiguration $SiteId $VirtualPath { param($document) Set-Audience $document $AllowedAudience $script:TokenServiceId }
    }
    $true
}

# Creates the gateway discovery service (045) unless there is one; answers whether it was created.
function Install-DSAGDiscoverFeature {
    param([Parameter(Mandatory = $true)][long]$SiteId, [Parameter(Mandatory = $true)][string]$VirtualPath, [string]$HostBaseUrl, [bool]$UseHttps)
    if (Get-ServiceInstances $script:AGDiscoverClass) { return $false }
    Import-Module (Get-SnapInPath 'Obrotro.DeliveryServices.AGDiscover.Installer')
    $null = New-ServiceWebApplication $SiteId $VirtualPath 'Gateway Discovery'
    $null = Add-DSAGDiscover -SiteId $SiteId -VirtualPath $VirtualPath -ErrorAction Stop
    $true
}

# The roaming service's token settings: the authentication service it trusts, its own certificate.
function Edit-RoamingConfiguration([scriptblock]$Change) {
    $path = Get-RoamingConfigurationPath
    $document = [xml](Get-Content -Raw $path)
    $null = & $Change $document
    $document.Save($path)
}

function Add-DSRoamingAuthenticationCertificate {
    param([Parameter(Mandatory = $true)][string]$AuthProducerServiceId, [Parameter(Mandatory = $true)][string]$AuthCertificateId,
        [Parameter(Mandatory = $true)][string]$AuthCertificateThumbprint, [string]$TokenIssuerUrl)
    Edit-RoamingConfiguration {
        param($document)
        Set-TrustedIssuer $document $AuthProducerServiceId $TokenIssuerUrl $AuthCertificateId $script:TokenServiceId
        Set-ServiceCertificate $document $AuthCertificateId $AuthCertificateThumbprint
    }
}

function Update-DSRoamingAuthenticationCertificate {
    param([Parameter(Mandatory = $true)][string]$AuthCertificateId, [Parameter(Mandatory = $true)][string]$AuthCertificateThumbprint)
    if (Get-RoamingService) {
        Edit-RoamingConfiguration { param($document) Set-ServiceCertificate $document $AuthCertificateId $AuthCertificateThumbprint }
    }
}

function Update-DSRoamingCertificate {
    param([Parameter(Mandatory = $true)][string]$Thumbprint)
    Edit-RoamingConfiguration { param($document) Set-SigningCertificate $document $Thumbprint $script:TokenServiceId }
}

# The merchandising servers that the service at the web site's virtual path allows.
function Update-DSMerchandisingServerUrls {
    param([Parameter(Mandatory = $true)][long]$SiteId, [Parameter(Mandatory = $true)][string]$VirtualPath,
        [AllowEmptyCollection()][string[]]$MerchandisingServerUrls = @())
    Edit-ServiceConfiguration $SiteId $VirtualPath {
        param($document)
        $servers = Get-ConfigurationElement $document 'obrotro.deliveryservices/merchandisingServers'
        $servers.RemoveAll()
        foreach ($url in $MerchandisingServerUrls) { $servers.AppendChild($document.CreateElement('add')).SetAttribute('url', $url) }
    }
}

#endregion

Export-ModuleMember -Function Get-DSGlobalServices, Get-DSGlobalService, Add-DSGlobalService, Update-DSGlobalService, Remove-DSGlobalService,
    Remove-DSStoreFromGlobalServicesAndAccounts, Set-DSGlobalServiceGateways, Get-DSGlobalAccounts, Get-DSGlobalAccount, Set-DSGlobalAccounts,
    Update-DSGlobalAccount, Set-DSGlobalAccountNoReceiverUpdates, Set-DSGlobalAccountReceiverMerchandisingServerUpdates,
    Set-DSGlobalAccountReceiverObrotroUpdates, Set-DSGlobalAccountRemoteAccess, Get-DSRoamingServiceSummary, Install-DSRoamingFeature,
    Install-DSAGDiscoverFeature, Add-DSRoamingAuthenticationCertificate, Update-DSRoamingAuthenticationCertificate, Update-DSRoamingCertificate,
    Update-DSMerchandisingServerUrls, Get-DSGlobalBeacons, Set-DSGlobalInternalBeacon, Set-DSGlobalExternalBeacons, Add-DSGlobalExternalBeacon,
    Add-DSGlobalExternalBeaconsFromGateways, Get-DSGlobalGateways, Add-DSGlobalV5Gateway, Add-DSGlobalV9Gateway, Add-DSGlobalV10Gateway,
    Update-DSGlobalGateway, Remove-DSGlobalGateway, Get-DSGlobalServicesUsingGateway, Get-DSGlobalServicesUsingGateways
