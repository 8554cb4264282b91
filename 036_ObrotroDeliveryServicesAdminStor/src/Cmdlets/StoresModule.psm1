# The admin console's stores module: the store services (the framework's ResourcesCommon instances, 153,
# each a web feature in its web application) and their settings kept in the store's web.config. StoresBL
# runs these functions through the command runner.

# The framework's cmdlets and the services it installed (the console's shared helpers).
Import-Module (Join-Path $PSScriptRoot 'ServiceConfigurationModule.psm1')

$script:StoreClass = [guid]'879ab142-f796-4d9c-9523-a46848299025'
$script:DazzleResourcesClass = [guid]'5af80ac4-488f-43bb-a162-3cfef90ea5ff'
$script:AuthenticationServiceClass = [guid]'f6187c57-9ed1-4169-9c81-bfd94c9b1123'
$script:Section = 'obrotro.deliveryservices'
# The console's XML service transports as a WING farm setting names them, and back.
$script:Transports = @{ Http = 'HTTP'; Https = 'HTTPS'; SslRelay = 'SSL' }
$script:GenericApplications = 'GoToMeeting', 'GoToWebinar', 'GoToTraining'

# A store's farm sets as StoresBL reads them: WING farm settings (Farm<n> = servers,Name:..,...) of
# obrotro.deliveryservices/wing/farmsets.
function Get-FarmSets($document) {
    @($document.SelectNodes("/configuration/$script:Section/wing/farmsets/farmset") | ForEach-Object {
        [pscustomobject]@{ Name = $_.GetAttribute('name'); Farms = @($_.SelectNodes('add') | ForEach-Object {
            $values = $_.GetAttribute('value').Split(',')
            $options = @{}
            $values | Where-Object { $_.Contains(':') } | ForEach-Object { $pair = $_.Split(':', 2); $options[$pair[0]] = $pair[1] }
            [pscustomobject]@{ FarmName = $options['Name']; Servers = @($values | Where-Object { -not $_.Contains(':') })
                ServicePort = [int]$options['XMLPort']; SslRelayPort = [int]$options['SSLRelayPort']
                TransportType = @{ HTTP = 'Http'; HTTPS = 'Https'; SSL = 'SslRelay' }[$options['Transport']]
                FarmType = $(if ($options['FarmType']) { $options['FarmType'] } else { 'Web' }); LoadBalance = $options['LoadBalance'] -eq 'On' }
        }) }
    })
}

# The store's own token service is named after the store's resources service.
function Get-StoreServiceId($document) {
    (Get-ConfigurationElement $document "$script:Section/resourcesService").GetAttribute('id')
}

# The store's gateways (obrotro.deliveryservices/resourcesGateways, 154's GatewaysConfigurationSection).
function Get-Gateways($document) {
    Get-ConfigurationElement $document "$script:Section/resourcesGateways/gateways"
}

# Writes a gateway of the store's gateways, replacing the one of the same name.
function Set-Gateway($document, [string]$Name, [string]$Address, [string[]]$StaUrls, [string[]]$Hostnames, [bool]$SessionReliability, [bool]$TwoTickets) {
    $gateways = Get-Gateways $document
    $gateways.SelectNodes('add') | Where-Object { $_.GetAttribute('name') -eq $Name } | ForEach-Object { $null = $gateways.RemoveChild($_) }
    $gateway = $gateways.AppendChild($document.CreateElement('add'))
    $gateway.SetAttribute('name', $Name)
    $gateway.SetAttribute('address', $Address)
    $gateway.SetAttribute('enableSessionReliability', $SessionReliability.ToString().ToLowerInvariant())
    $gateway.SetAttribute('useTwoTickets', $TwoTickets.ToString().ToLowerInvariant())
    foreach ($list in @{ staUrls = $StaUrls; hostnames = $Hostnames }.GetEnumerator()) {
        $element = $gateway.AppendChild($document.CreateElement($list.Key))
        foreach ($value in @($list.Value | Where-Object { $_ })) { $element.AppendChild($document.CreateElement('add')).SetAttribute('value', $value) }
    }
}

# The store's secure access gateway, the one that Update-DSSecureAccess writes.
$script:SecureAccessGateway = 'SecureAccess'

function ConvertTo-StoreSummary($store) {
    $application = Get-WebApplication $store
    $document = [xml](Get-Content -Raw (Join-Path $application.InstallPath 'web.config'))
    $url = Get-ServiceUrl $store
    $signing = $document.SelectSingleNode("/configuration/$script:Section/tokenManager/tokenServices/add/relyingParties")
    $gateways = @($document.SelectNodes("/configuration/$script:Section/resourcesGateways/gateways/add"))
    $secure = $gateways | Where-Object { $_.GetAttribute('name') -eq $script:SecureAccessGateway } | Select-Object -First 1
    $secureAddress = if ($secure) { [uri]$secure.GetAttribute('address') }
    $applications = @{}
    foreach ($name in $script:GenericApplications) {
        $source = $document.SelectSingleNode("/configuration/$script:Section/genericApplications/application[@name='$name']/source")
        $option = $document.SelectSingleNode("/configuration/$script:Section/genericApplications/application[@name='$name']/source/properties/property[@key='DeliveryOption']/add")
        $applications["Is$($name)Enabled"] = [bool]($source -and $source.GetAttribute('enabled') -eq 'true')
        $applications["$($name)DeliveryOption"] = $(if ($option) { $option.GetAttribute('value') } else { 'None' })
    }
    $subscriptions = $document.SelectSingleNode("/configuration/$script:Section/dazzleSubscriptions")
    [pscustomobject](@{
        Url = $url; ServiceId = "$($store.Id)"; ServiceTokenCertificateId = $(if ($signing) { $signing.GetAttribute('signingId') })
        ServiceTokenCertificate = $null; IISCertificate = $null
        IsApplicationSyncEnabled = [bool]($subscriptions -and $subscriptions.GetAttribute('enabled') -eq 'true')
        UseHttps = $url.StartsWith('https:'); IsPNASupportEnabled = [bool](Get-PnaFeatures $store)
        Farmsets = @(Get-FarmSets $document); GatewayKeys = @($gateways | Where-Object { $_ -ne $secure } | ForEach-Object { $_.GetAttribute('name') })
        IsSecureAccessEnabled = [bool]$secure; SecureAccessAddress = $(if ($secure) { $secureAddress.Host } else { '' })
        SecureAccessPort = $(if ($secure) { $secureAddress.Port } else { 0 })
        SecureAccessSTAUrls = @(if ($secure) { $secure.SelectNodes('staUrls/add') | ForEach-Object { $_.GetAttribute('value') } })
    } + $applications + (Get-SiteDetails $store))
}

# The legacy support (PNA protocol) features deployed in the store's web application (authentication 143,
# resources 147).
$script:PnaClasses = [guid]'f1f55e0e-d9d5-480d-ad12-076a6caec658', [guid]'810a7f59-fa90-47e5-9a3f-4b5f7360de09'

function Get-PnaFeatures($store) {
    $application = Get-WebApplication $store
    @((Get-DSFrameworkController).FeatureInstances | Where-Object { $_.ClassType -in $script:PnaClasses -and (Get-WebApplication $_).Id -eq $application.Id })
}

function Get-DSStoreServicesSummary {
    foreach ($store in Get-ServiceInstances $script:StoreClass) {
        ConvertTo-StoreSummary $store
    }
}

# Creates a store: its web application, the store's features in it (ResourcesCommon 153, WING 201 and
# the store's resources feature, 100) and its first farm.
function Install-DSStoreService {
    param([Parameter(Mandatory = $true)][string]$FriendlyName, [Parameter(Mandatory = $true)][long]$SiteId,
        [Parameter(Mandatory = $true)][string]$VirtualPath, [string]$FarmName, [string[]]$Servers, [string]$TransportType,
        [string]$ServicePort, [string]$SSLRelayPort, [string]$HostBaseUrl, [string]$AllowedAudienceUrl, [bool]$UseHttps,
        [string]$FarmType = 'Web', [bool]$LoadBalance)
    Import-Module (Get-SnapInPath 'Obrotro.DeliveryServices.ResourcesCommon.Installer')
    Import-Module (Get-SnapInPath 'Obrotro.DeliveryServices.WING.Installer')
    Import-Module (Get-SnapInPath 'Obrotro.DeliveryServices.Web.Commands')
    $null = New-ServiceWebApplication $SiteId $VirtualPath $FriendlyName
    # Each feature finds its parent (the class that its feature class names) in the web application.
    $null = Add-DSResourcesCommon -SiteId $SiteId -VirtualPath $VirtualPath -ErrorAction Stop
    $null = Add-DSWing -SiteId $SiteId -VirtualPath $VirtualPath -ErrorAction Stop
    $null = Add-DSWebFeature -FeatureClassId $script:DazzleResourcesClass -SiteId $SiteId -VirtualPath $VirtualPath -ErrorAction Stop
    Edit-ServiceConfiguration $SiteId $VirtualPath {
        param($document)
        $configuration = $document.SelectSingleNode("/configuration/$script:Section/wing/wingConfigurations/add")
        $name = if ($configuration) { $configuration.GetAttribute('farmsetName') } else { 'Default' }
        $farmset = Get-ConfigurationElement $document "$script:Section/wing/farmsets"
        $element = $farmset.SelectNodes('farmset') | Where-Object { $_.GetAttribute('name') -eq $name } | Select-Object -First 1
        if (-not $element) {
            $element = $farmset.AppendChild($document.CreateElement('farmset'))
        }
        $element.RemoveAll()
        $element.SetAttribute('name', $name)
        $options = @($Servers) + @("Name:$FarmName"; if ($ServicePort) { "XMLPort:$ServicePort" }; "Transport:$($script:Transports[$TransportType])"
            if ($SSLRelayPort) { "SSLRelayPort:$SSLRelayPort" }; "LoadBalance:$(if ($LoadBalance) { 'On' } else { 'Off' })"; "FarmType:$FarmType")
        $farm = $element.AppendChild($document.CreateElement('add'))
        $farm.SetAttribute('key', 'Farm1')
        $farm.SetAttribute('value', $options -join ',')
        if ($AllowedAudienceUrl) { Set-Audience $document $AllowedAudienceUrl (Get-StoreServiceId $document) }
    }
}

function Remove-DSStore {
    param([Parameter(Mandatory = $true)][long]$SiteId, [Parameter(Mandatory = $true)][string]$VirtualPath)
    Remove-ServiceWebApplication $SiteId $VirtualPath
}

# The store trusts the tokens of the authentication service: issuer and its certificate.
function Add-DSStoreAuthenticationCertificate {
    param([Parameter(Mandatory = $true)][long]$StoreServiceSiteId, [Parameter(Mandatory = $true)][string]$StoreServiceVirtualPath,
        [Parameter(Mandatory = $true)][string]$AuthProducerServiceId, [string]$TokenIssuerUrl,
        [Parameter(Mandatory = $true)][string]$AuthCertificateId, [Parameter(Mandatory = $true)][string]$AuthCertificateThumbprint)
    Edit-ServiceConfiguration $StoreServiceSiteId $StoreServiceVirtualPath {
        param($document)
        Set-TrustedIssuer $document $AuthProducerServiceId $TokenIssuerUrl $AuthCertificateId (Get-StoreServiceId $document)
        Set-ServiceCertificate $document $AuthCertificateId $AuthCertificateThumbprint
    }
}

# Every store gets the authentication service's new certificate.
function Update-DSStoresAuthenticationCertificate {
    param([Parameter(Mandatory = $true)][string]$AuthCertificateId, [Parameter(Mandatory = $true)][string]$AuthCertificateThumbprint)
    foreach ($store in Get-ServiceInstances $script:StoreClass) {
        $application = Get-WebApplication $store
        Edit-ServiceConfiguration $application.SiteId $application.VirtualPath { param($document) Set-ServiceCertificate $document $AuthCertificateId $AuthCertificateThumbprint }
    }
}

# The store's own token signing certificate.
function Update-DSStoreCertificate {
    param([Parameter(Mandatory = $true)][long]$StoreServiceSiteId, [Parameter(Mandatory = $true)][string]$StoreServiceVirtualPath,
        [Parameter(Mandatory = $true)][string]$Thumbprint)
    Edit-ServiceConfiguration $StoreServiceSiteId $StoreServiceVirtualPath { param($document) Set-SigningCertificate $document $Thumbprint (Get-StoreServiceId $document) }
}

# The store's authentication service: the one that issues the tokens the store trusts, else the only one.
function Get-DSStoreAuthenticationService {
    param([Parameter(Mandatory = $true)][long]$SiteId, [Parameter(Mandatory = $true)][string]$VirtualPath)
    $document = Read-ServiceConfiguration $SiteId $VirtualPath
    $issuers = @($document.SelectNodes("/configuration/$script:Section/tokenManager/tokenServices/add/trustedIssuers/add") | ForEach-Object { $_.GetAttribute('id') })
    $services = Get-ServiceInstances $script:AuthenticationServiceClass
    $service = @($services | Where-Object { $issuers -contains "$($_.Id)" }) + $services | Select-Object -First 1
    if ($service) { [pscustomobject]@{ Instance = Get-WebApplication $service } }
}

function Set-Subscriptions([long]$SiteId, [string]$VirtualPath, [bool]$Enabled) {
    Edit-ServiceConfiguration $SiteId $VirtualPath {
        param($document)
        (Get-ConfigurationElement $document "$script:Section/dazzleSubscriptions").SetAttribute('enabled', $Enabled.ToString().ToLowerInvariant())
    }
}

function Enable-DSSubscriptions {
    param([Parameter(Mandatory = $true)][long]$SiteId, [Parameter(Mandatory = $true)][string]$VirtualPath)
    Set-Subscriptions $SiteId $VirtualPath $true
}

function Disable-DSSubscriptions {
    param([Parameter(Mandatory = $true)][long]$SiteId, [Parameter(Mandatory = $true)][string]$VirtualPath)
    Set-Subscriptions $SiteId $VirtualPath $false
}

# The online meeting applications that the store offers (obrotro.deliveryservices/genericApplications, 124):
# each on or off, with its delivery option.
function Update-DSGenericApplications {
    param([Parameter(Mandatory = $true)][long]$StoreServiceSiteId, [Parameter(Mandatory = $true)][string]$StoreServiceVirtualPath,
        [bool]$GoToMeetingEnabled, [string]$GoToMeetingDeliveryOption, [bool]$GoToWebinarEnabled, [string]$GoToWebinarDeliveryOption,
        [bool]$GoToTrainingEnabled, [string]$GoToTrainingDeliveryOption)
    $settings = @{ GoToMeeting = $GoToMeetingEnabled, $GoToMeetingDeliveryOption; GoToWebinar = $GoToWebinarEnabled, $GoToWebinarDeliveryOption
        GoToTraining = $GoToTrainingEnabled, $GoToTrainingDeliveryOption }
    Edit-ServiceConfiguration $StoreServiceSiteId $StoreServiceVirtualPath {
        param($document)
        $applications = Get-ConfigurationElement $document "$script:Section/genericApplications"
        foreach ($name in $script:GenericApplications) {
            $application = $applications.SelectSingleNode("application[@name='$name']")
            if (-not $application) {
                $application = $applications.AppendChild($document.CreateElement('application'))
                $application.SetAttribute('name', $name)
                $application.SetAttribute('clientType', 'web')
            }
            $source = $application.SelectSingleNode('source')
            if (-not $source) {
                $source = $application.AppendChild($document.CreateElement('source'))
                foreach ($attribute in @{ resourceId = "Generic.$name"; title = $name; summary = ''; imageLocation = "$name.ico" }.GetEnumerator()) {
                    $source.SetAttribute($attribute.Key, $attribute.Value)
                }
            }
            $source.SetAttribute('enabled', ([bool]$settings[$name][0]).ToString().ToLowerInvariant())
            $properties = $source.SelectSingleNode('properties')
            if (-not $properties) { $properties = $source.AppendChild($document.CreateElement('properties')) }
            $properties.SelectNodes("property[@key='DeliveryOption']") | ForEach-Object { $null = $properties.RemoveChild($_) }
            $option = $properties.AppendChild($document.CreateElement('property'))
            $option.SetAttribute('key', 'DeliveryOption')
            $option.AppendChild($document.CreateElement('add')).SetAttribute('value', $settings[$name][1])
        }
    }
}

# Secure access through a gateway: its address and port and the ticket authorities; off removes it.
function Update-DSSecureAccess {
    param([Parameter(Mandatory = $true)][long]$StoreServiceSiteId, [Parameter(Mandatory = $true)][string]$StoreServiceVirtualPath,
        [bool]$SecureAccessEnabled, [string]$SecureAccessAddress, [int]$SecureAccessPort, [string[]]$SecureAccessSTAUrls)
    Edit-ServiceConfiguration $StoreServiceSiteId $StoreServiceVirtualPath {
        param($document)
        $gateways = Get-Gateways $document
        $gateways.SelectNodes('add') | Where-Object { $_.GetAttribute('name') -eq $script:SecureAccessGateway } | ForEach-Object { $null = $gateways.RemoveChild($_) }
        if ($SecureAccessEnabled) {
            Set-Gateway $document $script:SecureAccessGateway "https://$($SecureAccessAddress):$SecureAccessPort" $SecureAccessSTAUrls @() $false $false
        }
    }
}

# The gateways that the store's users connect through.
function Update-DSStoreGateways {
    param([Parameter(Mandatory = $true)][long]$StoreServiceSiteId, [Parameter(Mandatory = $true)][string]$StoreServiceVirtualPath,
        [AllowEmptyCollection()]$Gateways = @())
    Edit-ServiceConfiguration $StoreServiceSiteId $StoreServiceVirtualPath {
        param($document)
        $gateways = Get-Gateways $document
        $gateways.SelectNodes('add') | Where-Object { $_.GetAttribute('name') -ne $script:SecureAccessGateway } | ForEach-Object { $null = $gateways.RemoveChild($_) }
        foreach ($gateway in @($Gateways)) {
            Set-Gateway $document $gateway.Name $gateway.Address $gateway.StaUrls $gateway.Hostnames $gateway.EnableSessionReliability $gateway.UseTwoTickets
        }
    }
}

# The optimal gateways of farms that the store no longer has are dropped.
function Sync-DSOptimalGatewaysForFarms {
    param([Parameter(Mandatory = $true)][long]$SiteId, [Parameter(Mandatory = $true)][string]$ResourcesVirtualPath,
        [AllowEmptyCollection()][string[]]$FarmsToKeep = @())
    Edit-ServiceConfiguration $SiteId $ResourcesVirtualPath {
        param($document)
        foreach ($farm in $document.SelectNodes("/configuration/$script:Section/optimalGatewayForFarmsCollection/optimalGatewayForFarms/farms/add")) {
            if ($FarmsToKeep -notcontains $farm.GetAttribute('value')) { $null = $farm.ParentNode.RemoveChild($farm) }
        }
    }
}

# The store's external endpoints (obrotro.deliveryservices/routing/endpoints, 195).
function Get-Endpoints($document) {
    Get-ConfigurationElement $document "$script:Section/routing/endpoints"
}

function Get-DSStoreExternalEndpoints {
    param([Parameter(Mandatory = $true)][long]$StoreServiceSiteId, [Parameter(Mandatory = $true)][string]$StoreServiceVirtualPath)
    (Get-Endpoints (Read-ServiceConfiguration $StoreServiceSiteId $StoreServiceVirtualPath)).SelectNodes('add') | ForEach-Object {
        [pscustomobject]@{ Id = $_.GetAttribute('id'); Url = $_.GetAttribute('url'); Capabilities = @($_.GetAttribute('capabilities').Split(',') | Where-Object { $_ }) }
    }
}

function Set-Endpoint([long]$SiteId, [string]$VirtualPath, [string]$Id, [string]$Url, [string[]]$Capabilities) {
    Edit-ServiceConfiguration $SiteId $VirtualPath {
        param($document)
        $endpoints = Get-Endpoints $document
        $endpoints.SelectNodes('add') | Where-Object { $_.GetAttribute('id') -eq $Id } | ForEach-Object { $null = $endpoints.RemoveChild($_) }
        if ($Url) {
            $endpoint = $endpoints.AppendChild($document.CreateElement('add'))
            $endpoint.SetAttribute('id', $Id)
            $endpoint.SetAttribute('url', $Url)
            $endpoint.SetAttribute('capabilities', (@($Capabilities) -join ','))
        }
    }
}

function Add-DSStoreExternalEndpoint {
    param([Parameter(Mandatory = $true)][long]$StoreServiceSiteId, [Parameter(Mandatory = $true)][string]$StoreServiceVirtualPath,
        [Parameter(Mandatory = $true)][string]$Id, [Parameter(Mandatory = $true)][string]$Url, [string[]]$Capabilities = @())
    Set-Endpoint $StoreServiceSiteId $StoreServiceVirtualPath $Id $Url $Capabilities
}

function Remove-DSStoreExternalEndpoint {
    param([Parameter(Mandatory = $true)][long]$StoreServiceSiteId, [Parameter(Mandatory = $true)][string]$StoreServiceVirtualPath,
        [Parameter(Mandatory = $true)][string]$Id)
    Set-Endpoint $StoreServiceSiteId $StoreServiceVirtualPath $Id $null
}

# The device enrolment endpoint of the store's AppController farm, an external endpoint of the store.
$script:CGEEndpoint = 'CGEEnrollment'

function Set-DSCGEEndpoints {
    param([Parameter(Mandatory = $true)][long]$StoreServiceSiteId, [Parameter(Mandatory = $true)][string]$StoreServiceVirtualPath,
        [Parameter(Mandatory = $true)][string]$AppControllerUrl)
    Set-Endpoint $StoreServiceSiteId $StoreServiceVirtualPath $script:CGEEndpoint $AppControllerUrl @()
}

function Remove-DSCGEEndpoints {
    param([Parameter(Mandatory = $true)][long]$StoreServiceSiteId, [Parameter(Mandatory = $true)][string]$StoreServiceVirtualPath)
    Set-Endpoint $StoreServiceSiteId $StoreServiceVirtualPath $script:CGEEndpoint $null
}

Export-ModuleMember -Function Get-DSStoreServicesSummary, Install-DSStoreService, Remove-DSStore, Add-DSStoreAuthenticationCertificate,
    Update-DSStoresAuthenticationCertificate, Update-DSStoreCertificate, Get-DSStoreAuthenticationService, Enable-DSSubscriptions,
    Disable-DSSubscriptions, Update-DSGenericApplications, Update-DSSecureAccess, Update-DSStoreGateways, Sync-DSOptimalGatewaysForFarms,
    Get-DSStoreExternalEndpoints, Add-DSStoreExternalEndpoint, Remove-DSStoreExternalEndpoint, Set-DSCGEEndpoints, Remove-DSCGEEndpoints
