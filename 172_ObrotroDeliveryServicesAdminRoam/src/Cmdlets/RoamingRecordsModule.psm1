# The admin console's roaming records module: the gateways and beacons that the roaming service
# (the roaming feature, 160) offers its clients, kept in its web.config section
# obrotro.deliveryservices/roamingRecords (161's RoamingRecordsSection). RoamingBL runs these
# functions through the command runner.

# The framework's cmdlets, from the snap-in assembly beside the console's assemblies.
if (-not (Get-Command Get-DSFrameworkController -ErrorAction SilentlyContinue)) {
    Import-Module (Join-Path (Split-Path $PSScriptRoot) 'Obrotro.DeliveryServices.Framework.Commands.dll')
}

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
    $parent = $document.SelectSingleNode('/configuration/obrotro.deliveryservices')
    if (-not $parent) {
        $parent = $document.DocumentElement.AppendChild($document.CreateElement('obrotro.deliveryservices'))
    }
    $records = $parent.SelectSingleNode('roamingRecords')
    if (-not $records) {
        $records = $parent.AppendChild($document.CreateElement('roamingRecords'))
    }
    [pscustomobject]@{ Path = $path; Document = $document; Records = $records }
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

Export-ModuleMember -Function Get-DSGlobalBeacons, Set-DSGlobalInternalBeacon, Set-DSGlobalExternalBeacons, Add-DSGlobalExternalBeacon,
    Add-DSGlobalExternalBeaconsFromGateways, Get-DSGlobalGateways, Add-DSGlobalV5Gateway, Add-DSGlobalV9Gateway, Add-DSGlobalV10Gateway,
    Update-DSGlobalGateway, Remove-DSGlobalGateway, Get-DSGlobalServicesUsingGateway, Get-DSGlobalServicesUsingGateways
