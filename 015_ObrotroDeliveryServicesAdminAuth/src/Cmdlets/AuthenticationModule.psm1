# The admin console's authentication module: the authentication services (the framework's
# authentication service instances, 073, each a web feature in its web application), the protocols
# deployed in them (their child feature instances) and their token settings kept in the service's
# web.config. AuthenticationBL runs these functions through the command runner.

# The framework's cmdlets and the services it installed (the console's shared helpers).
Import-Module (Join-Path $PSScriptRoot 'ServiceConfigurationModule.psm1')

$script:AuthenticationServiceClass = [guid]'f6187c57-9ed1-4169-9c81-bfd94c9b1123'
$script:Section = 'obrotro.deliveryservices'
# The authentication service's own token service (069's tokenManager).
$script:TokenServiceId = 'authsvc'

# The protocols deployed in a service: its child feature instances, as the console reads them
# (ProtocolsParser): the protocol's choice, display, class and instance, enabled as the service's
# protocol choices (069's protocolChoices section) say.
function Get-Protocols($service) {
    $document = [xml](Get-Content -Raw (Join-Path (Get-WebApplication $service).InstallPath 'web.config'))
    $order = 0
    @((Get-DSFrameworkController).FeatureInstances | Where-Object { $_.ParentInstance -eq $service.Id } | ForEach-Object {
        $choice = $_.FeatureClass.Name
        $setting = $document.SelectSingleNode("/configuration/$script:Section/protocolChoices/protocols/add[@name='$choice']")
        [pscustomobject]@{ NameKey = ''; Localizer = ''; Choice = $choice; DisplayInConsole = $true
            Enabled = [psobject](-not $setting -or $setting.GetAttribute('enabled') -ne 'false')
            Dependencies = @(); FeatureClass = "$($_.ClassType)"; InstanceId = "$($_.Id)"; DisplayOrder = $order++ }
    })
}

function Get-AuthenticationService([long]$SiteId, [string]$VirtualPath) {
    $service = Get-ServiceInstance $script:AuthenticationServiceClass $SiteId $VirtualPath
    if (-not $service) {
        throw "No authentication service is installed at '$VirtualPath' of web site $SiteId."
    }
    $service
}

function ConvertTo-Summary($service) {
    $document = [xml](Get-Content -Raw (Join-Path (Get-WebApplication $service).InstallPath 'web.config'))
    $signing = $document.SelectSingleNode("/configuration/$script:Section/tokenManager/tokenServices/add/relyingParties")
    $url = Get-ServiceUrl $service
    [pscustomobject](@{ Url = $url; TokenIssuerUrl = $url; ServiceId = "$($service.Id)"; ServiceTokenCertificate = $null
        ServiceTokenCertificateId = $(if ($signing) { $signing.GetAttribute('signingId') }); IISCertificate = $null
        UseHttps = $url.StartsWith('https:'); Protocols = @(Get-Protocols $service)
        MerchandisingServerUrls = @($document.SelectNodes("/configuration/$script:Section/merchandisingServers/add") | ForEach-Object { $_.GetAttribute('url') })
    } + (Get-SiteDetails $service))
}

function Get-DSAuthenticationServicesSummary {
    Get-ServiceInstances $script:AuthenticationServiceClass | ForEach-Object { ConvertTo-Summary $_ }
}

function Get-DSAuthenticationServiceSummary {
    param([Parameter(Mandatory = $true)][long]$SiteId, [Parameter(Mandatory = $true)][string]$VirtualPath)
    ConvertTo-Summary (Get-AuthenticationService $SiteId $VirtualPath)
}

function Get-DSProtocolsDeployed {
    param([Parameter(Mandatory = $true)][long]$SiteId, [Parameter(Mandatory = $true)][string]$VirtualPath)
    Get-Protocols (Get-AuthenticationService $SiteId $VirtualPath)
}

function Get-DSAuthenticationTokenIssuerUrl {
    param([Parameter(Mandatory = $true)][long]$SiteId, [Parameter(Mandatory = $true)][string]$VirtualPath)
    [pscustomobject]@{ TokenIssuerUrl = Get-ServiceUrl (Get-AuthenticationService $SiteId $VirtualPath) }
}

# The feature packages in the framework's install folder (Get-DSPackage), as the console reads them
# (GetAuthPackagesCommand): an authentication package carries its protocol settings in the package's
# keywords under the console's names.
function Get-DSAuthenticationPackages {
    foreach ($package in Get-DSPackage) {
        $properties = if ($package.Properties) { $package.Properties } else { @{} }
        $setting = { param($name, $default) if ($properties.ContainsKey($name)) { $properties[$name] } else { $default } }
        $dependencies = { param($direct) (@($package.Dependencies | Where-Object { $_.IsDirect -eq $direct } | ForEach-Object { "$($_.DependentId)" }) -join ',') }
        [pscustomobject]@{
            Identifier = "$($package.Identifier)"; Name = $package.Title; Location = $package.FileLocation.FullName; Version = $package.Version
            IsClassInstalled = $null -ne $package.FeatureClass
            ParentFeatureId = $(if ($package.ParentIdentifier -ne [guid]::Empty) { "$($package.ParentIdentifier)" } else { '' })
            DirectDependencies = & $dependencies $true; IndirectDependencies = & $dependencies $false
            IsAuthPackage = (& $setting 'IsAuthPackage' 'false') -eq 'true'; ProtocolChoice = & $setting 'ProtocolChoice' $package.Title
            DisplayNameKey = & $setting 'DisplayNameKey' ''; Localizer = & $setting 'Localizer' ''
            SelectedByDefault = (& $setting 'SelectedByDefault' 'false') -eq 'true'; DisplayInConsole = (& $setting 'DisplayInConsole' 'true') -eq 'true'
            DisplayIndex = & $setting 'DisplayIndex' '0'
        }
    }
}

# Installs the feature classes of the named packages, deploys the web features into the service's web
# application and the authentication protocols into the service.
function Deploy-Features($service, [long]$SiteId, [string]$VirtualPath, [string[]]$FeaturesToInstall, [string[]]$WebFeaturesToDeploy, [string[]]$AuthFeaturesToDeploy) {
    Import-Module (Get-SnapInPath 'Obrotro.DeliveryServices.Web.Commands')
    Import-Module (Get-SnapInPath 'Obrotro.DeliveryServices.Authentication.Services.Installer')
    $packages = @(Get-DSPackage)
    foreach ($name in @($FeaturesToInstall | Where-Object { $_ })) {
        $package = $packages | Where-Object { $_.Title -eq $name } | Select-Object -First 1
        if (-not $package) {
            throw "No feature package is named '$name'."
        }
        Install-DSFeatureClass -File $package.FileLocation.FullName -ErrorAction Stop
    }
    foreach ($class in @($WebFeaturesToDeploy | Where-Object { $_ })) {
        $null = Add-DSWebFeature -FeatureClassId $class -SiteId $SiteId -VirtualPath $VirtualPath -ErrorAction Stop
    }
    foreach ($class in @($AuthFeaturesToDeploy | Where-Object { $_ })) {
        $null = Add-DSAuthenticationProtocol -FeatureClassId $class -ParentInstanceId "$($service.Id)" -ErrorAction Stop
    }
}

# Creates an authentication service: its web application, the service in it and the chosen protocols.
function Install-DSAuthenticationService {
    param([Parameter(Mandatory = $true)][string]$FriendlyName, [Parameter(Mandatory = $true)][long]$SiteId,
        [Parameter(Mandatory = $true)][string]$VirtualPath, [string]$HostBaseUrl, [string]$AllowedAudienceUrl, [bool]$UseHttps,
        [AllowEmptyCollection()][string[]]$FeaturesToInstall = @(), [AllowEmptyCollection()][string[]]$WebFeaturesToDeploy = @(),
        [AllowEmptyCollection()][string[]]$AuthFeaturesToDeploy = @())
    Import-Module (Get-SnapInPath 'Obrotro.DeliveryServices.Web.Commands')
    $null = New-ServiceWebApplication $SiteId $VirtualPath $FriendlyName
    $service = Add-DSWebFeature -FeatureClassId $script:AuthenticationServiceClass -SiteId $SiteId -VirtualPath $VirtualPath -ErrorAction Stop
    Deploy-Features $service $SiteId $VirtualPath $FeaturesToInstall $WebFeaturesToDeploy $AuthFeaturesToDeploy
    if ($AllowedAudienceUrl) {
        Edit-ServiceConfiguration $SiteId $VirtualPath { param($document) Set-Audience $document $AllowedAudienceUrl $script:TokenServiceId }
    }
}

function Remove-DSAuthenticationService {
    param([Parameter(Mandatory = $true)][long]$SiteId, [Parameter(Mandatory = $true)][string]$VirtualPath)
    Remove-ServiceWebApplication $SiteId $VirtualPath
}

# Retracts the protocols and web features of the given classes, then installs and deploys the others;
# answers the protocols deployed afterwards.
function Update-DSProtocolsDeployed {
    param([Parameter(Mandatory = $true)][long]$SiteId, [Parameter(Mandatory = $true)][string]$VirtualPath,
        [AllowEmptyCollection()][string[]]$AuthClassToRetract = @(), [AllowEmptyCollection()][string[]]$WebClassToRetract = @(),
        [AllowEmptyCollection()][string[]]$FeaturesToInstall = @(), [AllowEmptyCollection()][string[]]$WebFeaturesToDeploy = @(),
        [AllowEmptyCollection()][string[]]$AuthFeaturesToDeploy = @())
    $service = Get-AuthenticationService $SiteId $VirtualPath
    $application = Get-WebApplication $service
    $retract = @($AuthClassToRetract) + @($WebClassToRetract) | Where-Object { $_ } | ForEach-Object { [guid]$_ }
    (Get-DSFrameworkController).FeatureInstances | Where-Object { $_.ClassType -in $retract -and (Get-WebApplication $_).Id -eq $application.Id } |
        ForEach-Object { Remove-DSFeatureInstance -FeatureInstance $_ -RemoveChildren -Confirm:$false -ErrorAction Stop }
    Deploy-Features $service $SiteId $VirtualPath $FeaturesToInstall $WebFeaturesToDeploy $AuthFeaturesToDeploy
    Get-Protocols (Get-AuthenticationService $SiteId $VirtualPath)
}

# Turns a deployed protocol on or off in the service's protocol choices; answers the protocols.
function Update-DSProtocolEnabled {
    param([Parameter(Mandatory = $true)][long]$SiteId, [Parameter(Mandatory = $true)][string]$VirtualPath,
        [Parameter(Mandatory = $true)][string]$ProtocolChoice, [Parameter(Mandatory = $true)][bool]$Enabled)
    Edit-ServiceConfiguration $SiteId $VirtualPath {
        param($document)
        $protocols = Get-ConfigurationElement $document "$script:Section/protocolChoices/protocols"
        $protocol = $protocols.SelectSingleNode("add[@name='$ProtocolChoice']")
        if (-not $protocol) {
            $protocol = $protocols.AppendChild($document.CreateElement('add'))
            $protocol.SetAttribute('name', $ProtocolChoice)
        }
        $protocol.SetAttribute('enabled', $Enabled.ToString().ToLowerInvariant())
    }
    Get-Protocols (Get-AuthenticationService $SiteId $VirtualPath)
}

# The service signs its tokens with this certificate.
function Update-DSAuthenticationCertificate {
    param([Parameter(Mandatory = $true)][long]$SiteId, [Parameter(Mandatory = $true)][string]$VirtualPath,
        [Parameter(Mandatory = $true)][string]$Thumbprint)
    Edit-ServiceConfiguration $SiteId $VirtualPath { param($document) Set-SigningCertificate $document $Thumbprint $script:TokenServiceId }
}

# A service that relies on the authentication service's tokens (a store), with the certificate that
# its tokens are enciphered for.
function Add-DSAuthenticationRelyingPartyCertificate {
    param([Parameter(Mandatory = $true)][long]$SiteId, [Parameter(Mandatory = $true)][string]$VirtualPath,
        [Parameter(Mandatory = $true)][string]$RelyingServiceId, [Parameter(Mandatory = $true)][string]$RelyingCertificateId,
        [Parameter(Mandatory = $true)][string]$RelyingCertificateThumbprint)
    Edit-ServiceConfiguration $SiteId $VirtualPath {
        param($document)
        $parties = Get-TokenServiceElement $document 'relyingParties' $script:TokenServiceId
        $parties.SelectNodes('add') | Where-Object { $_.GetAttribute('id') -eq $RelyingServiceId } | ForEach-Object { $null = $parties.RemoveChild($_) }
        $party = $parties.AppendChild($document.CreateElement('add'))
        $party.SetAttribute('id', $RelyingServiceId)
        $party.SetAttribute('encipherId', $RelyingCertificateId)
        Set-ServiceCertificate $document $RelyingCertificateId $RelyingCertificateThumbprint
    }
}

function Update-DSAuthenticationRelyingPartyCertificate {
    param([Parameter(Mandatory = $true)][long]$SiteId, [Parameter(Mandatory = $true)][string]$VirtualPath,
        [Parameter(Mandatory = $true)][string]$RelyingCertificateId, [Parameter(Mandatory = $true)][string]$RelyingCertificateThumbprint)
    Edit-ServiceConfiguration $SiteId $VirtualPath { param($document) Set-ServiceCertificate $document $RelyingCertificateId $RelyingCertificateThumbprint }
}

function Remove-DSAuthenticationRelyingPartyCertificate {
    param([Parameter(Mandatory = $true)][long]$SiteId, [Parameter(Mandatory = $true)][string]$VirtualPath,
        [Parameter(Mandatory = $true)][string]$RelyingServiceId, [Parameter(Mandatory = $true)][string]$RelyingCertificateId)
    Edit-ServiceConfiguration $SiteId $VirtualPath {
        param($document)
        $parties = Get-TokenServiceElement $document 'relyingParties' $script:TokenServiceId
        $parties.SelectNodes('add') | Where-Object { $_.GetAttribute('id') -eq $RelyingServiceId } | ForEach-Object { $null = $parties.RemoveChild($_) }
        Set-ServiceCertificate $document $RelyingCertificateId $null
    }
}

# The AppController hosts become audiences of the service's tokens.
function Update-DSTvsForAppController {
    param([Parameter(Mandatory = $true)][long]$SiteId, [Parameter(Mandatory = $true)][string]$VirtualPath,
        [AllowEmptyCollection()][string[]]$AppControllerHosts = @())
    Edit-ServiceConfiguration $SiteId $VirtualPath {
        param($document)
        $audiences = Get-TokenServiceElement $document 'audiences' $script:TokenServiceId
        foreach ($audience in $AppControllerHosts) {
            if (-not ($audiences.SelectNodes('add') | Where-Object { $_.GetAttribute('url') -eq $audience })) {
                $audiences.AppendChild($document.CreateElement('add')).SetAttribute('url', $audience)
            }
        }
    }
}

Export-ModuleMember -Function Get-DSAuthenticationServicesSummary, Get-DSAuthenticationServiceSummary, Get-DSProtocolsDeployed,
    Get-DSAuthenticationTokenIssuerUrl, Get-DSAuthenticationPackages, Install-DSAuthenticationService, Remove-DSAuthenticationService,
    Update-DSProtocolsDeployed, Update-DSProtocolEnabled, Update-DSAuthenticationCertificate, Add-DSAuthenticationRelyingPartyCertificate,
    Update-DSAuthenticationRelyingPartyCertificate, Remove-DSAuthenticationRelyingPartyCertificate, Update-DSTvsForAppController
