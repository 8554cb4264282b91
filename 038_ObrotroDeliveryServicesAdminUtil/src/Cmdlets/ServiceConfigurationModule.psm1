# The helpers that the admin console's feature modules share: the framework's cmdlets, the services
# that the framework installed (by feature class, or at a web site's virtual path) and their web.config
# elements. The feature modules import this module.

# The framework's cmdlets, from the snap-in assembly beside the console's assemblies (exported with the
# helpers, so that the feature modules that import this one have them too).
if (-not (Get-Command Get-DSFrameworkController -ErrorAction SilentlyContinue)) {
    Import-Module (Join-Path (Split-Path $PSScriptRoot) 'Obrotro.DeliveryServices.Framework.Commands.dll')
}

# The snap-in assembly of a part's cmdlets, beside the console's assemblies: a module imports it where
# it uses them.
function Get-SnapInPath([string]$Name) {
    Join-Path (Split-Path $PSScriptRoot) "$Name.dll"
}

# The framework's instances of a feature class.
function Get-ServiceInstances([guid]$ClassId) {
    @((Get-DSFrameworkController).FeatureInstances | Where-Object { $_.ClassType -eq $ClassId })
}

# The web application that a service lives in: the instance itself when it is one, else its nearest
# parent that is (a web feature is deployed into its web application's folder and web.config).
function Get-WebApplication($instance) {
    $instances = @((Get-DSFrameworkController).FeatureInstances)
    while ($instance -and -not $instance.PSObject.Properties['SiteId']) {
        $parentId = $instance.ParentInstance
        $instance = $instances | Where-Object { $_.Id -eq $parentId } | Select-Object -First 1
    }
    $instance
}

# The service of a feature class installed at the web site's virtual path, or nothing.
function Get-ServiceInstance([guid]$ClassId, [long]$SiteId, [string]$VirtualPath) {
    Get-ServiceInstances $ClassId | Where-Object {
        $application = Get-WebApplication $_
        $application -and $application.SiteId -eq $SiteId -and $application.VirtualPath -eq $VirtualPath
    } | Select-Object -First 1
}

# A service's address: the host base URL that the framework keeps, joined with its virtual path.
function Get-ServiceUrl($service) {
    $application = Get-WebApplication $service
    $hostBaseUrl = Get-DSFrameworkProperty -Key 'HostBaseUrl'
    if ($hostBaseUrl) { $hostBaseUrl.TrimEnd('/') + $application.VirtualPath } else { $application.VirtualPath }
}

# Creates the web application of a new service at the web site's virtual path (the framework's web
# application feature, 197) with the name that the console shows for it.
function New-ServiceWebApplication([long]$SiteId, [string]$VirtualPath, [string]$FriendlyName) {
    Import-Module (Get-SnapInPath 'Obrotro.DeliveryServices.WebApplication.Installer')
    $application = Add-DSWebApplication -SiteId $SiteId -VirtualPath $VirtualPath -UseDeliveryServicesAppPool -ErrorAction Stop
    Set-DSFeatureInstanceProperty -FeatureInstance $application -Key 'Friendly Name' -Value $FriendlyName
    $application
}

# The web application at the web site's virtual path, or nothing.
function Find-WebApplication([long]$SiteId, [string]$VirtualPath) {
    (Get-DSFrameworkController).FeatureInstances | Where-Object {
        $_.PSObject.Properties['SiteId'] -and $_.SiteId -eq $SiteId -and $_.VirtualPath -eq $VirtualPath
    } | Select-Object -First 1
}

# Removes the web application at the web site's virtual path with the services deployed in it.
function Remove-ServiceWebApplication([long]$SiteId, [string]$VirtualPath) {
    $application = Find-WebApplication $SiteId $VirtualPath
    if ($application) {
        Remove-DSFeatureInstance -FeatureInstance $application -RemoveChildren -Confirm:$false
    }
}

# The web.config of the service installed at the web site's virtual path.
function Get-ServiceConfigurationPath([long]$SiteId, [string]$VirtualPath) {
    $service = Find-WebApplication $SiteId $VirtualPath
    if (-not $service) {
        throw "No service is installed at '$VirtualPath' of web site $SiteId."
    }
    Join-Path $service.InstallPath 'web.config'
}

# The element at the path below /configuration, created (with its parents) when missing.
function Get-ConfigurationElement([xml]$Document, [string]$Path) {
    $element = $Document.DocumentElement
    foreach ($name in $Path.Split('/')) {
        $child = $element.SelectSingleNode($name)
        if (-not $child) {
            $child = $element.AppendChild($Document.CreateElement($name))
        }
        $element = $child
    }
    $element
}

# A service's token service (its tokenManager's first, 163), created with the id when missing.
function Get-TokenService($Document, [string]$Id) {
    $services = Get-ConfigurationElement $Document 'obrotro.deliveryservices/tokenManager/tokenServices'
    $service = $services.SelectSingleNode('add')
    if (-not $service) {
        $service = $services.AppendChild($Document.CreateElement('add'))
        $service.SetAttribute('id', $Id)
    }
    $service
}

# The token service's child element of that name, created when missing.
function Get-TokenServiceElement($Document, [string]$Name, [string]$Id) {
    $service = Get-TokenService $Document $Id
    $element = $service.SelectSingleNode($Name)
    if (-not $element) { $element = $service.AppendChild($Document.CreateElement($Name)) }
    $element
}

# The service trusts the tokens that the issuer signs with the certificate of that id.
function Set-TrustedIssuer($Document, [string]$IssuerId, [string]$Location, [string]$CertificateId, [string]$Id) {
    $trusted = Get-TokenServiceElement $Document 'trustedIssuers' $Id
    $trusted.SelectNodes('add') | Where-Object { $_.GetAttribute('id') -eq $IssuerId } | ForEach-Object { $null = $trusted.RemoveChild($_) }
    $issuer = $trusted.AppendChild($Document.CreateElement('add'))
    $issuer.SetAttribute('id', $IssuerId)
    $issuer.SetAttribute('location', $Location)
    $issuer.SetAttribute('verifyId', $CertificateId)
}

# Points the certificate manager's certificate id (162's certificateManager) at the thumbprint; no
# thumbprint removes it.
function Set-ServiceCertificate($Document, [string]$Id, [string]$Thumbprint) {
    $manager = Get-ConfigurationElement $Document 'obrotro.deliveryservices/certificateManager'
    $manager.SelectNodes('add') | Where-Object { $_.GetAttribute('id') -eq $Id } | ForEach-Object { $null = $manager.RemoveChild($_) }
    if ($Thumbprint) {
        $certificate = $manager.AppendChild($Document.CreateElement('add'))
        $certificate.SetAttribute('id', $Id)
        $certificate.SetAttribute('thumb', $Thumbprint)
    }
}

# The service's tokens are for this address alone.
function Set-Audience($Document, [string]$Url, [string]$Id) {
    $audiences = Get-TokenServiceElement $Document 'audiences' $Id
    $audiences.RemoveAll()
    $audiences.AppendChild($Document.CreateElement('add')).SetAttribute('url', $Url)
}

# The service signs its tokens with the certificate of this thumbprint.
function Set-SigningCertificate($Document, [string]$Thumbprint, [string]$Id) {
    $parties = Get-TokenServiceElement $Document 'relyingParties' $Id
    if (-not $parties.GetAttribute('signingId')) { $parties.SetAttribute('signingId', 'token') }
    Set-ServiceCertificate $Document $parties.GetAttribute('signingId') $Thumbprint
}

# A service's web site details as the console reads them (IISUtils.GetIISSiteDetails).
function Get-SiteDetails($service) {
    $application = Get-WebApplication $service
    $name = if ($application.ServiceFriendlyName) { $application.ServiceFriendlyName } else { $application.VirtualPath.Trim('/') }
    @{ SiteId = $application.SiteId; VirtualPath = $application.VirtualPath; FriendlyName = $name; SiteName = "$($application.SiteId)" }
}

# The web.config of the service at the web site's virtual path, read.
function Read-ServiceConfiguration([long]$SiteId, [string]$VirtualPath) {
    [xml](Get-Content -Raw (Get-ServiceConfigurationPath $SiteId $VirtualPath))
}

# Changes the web.config of the service at the web site's virtual path: $Change gets the document, which
# is saved after it.
function Edit-ServiceConfiguration([long]$SiteId, [string]$VirtualPath, [scriptblock]$Change) {
    $path = Get-ServiceConfigurationPath $SiteId $VirtualPath
    $document = [xml](Get-Content -Raw $path)
    $null = & $Change $document
    $document.Save($path)
}

Export-ModuleMember -Function Get-SnapInPath, Get-ServiceInstances, Get-WebApplication, Get-ServiceInstance, Get-ServiceUrl,
    New-ServiceWebApplication, Remove-ServiceWebApplication, Get-ServiceConfigurationPath, Read-ServiceConfiguration, Edit-ServiceConfiguration,
    Get-ConfigurationElement, Get-SiteDetails, Get-TokenService, Get-TokenServiceElement, Set-TrustedIssuer, Set-ServiceCertificate,
    Set-SigningCertificate, Set-Audience -Cmdlet *
