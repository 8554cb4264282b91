# The helpers that the admin console's feature modules share: the framework's cmdlets, the services
# that the framework installed (by feature class, or at a web site's virtual path) and their web.config
# elements. The feature modules import this module.

# The framework's cmdlets, from the snap-in assembly beside the console's assemblies.
if (-not (Get-Command Get-DSFrameworkController -ErrorAction SilentlyContinue)) {
    Import-Module (Join-Path (Split-Path $PSScriptRoot) 'Obrotro.DeliveryServices.Framework.Commands.dll')
}

# A part's cmdlets, from its snap-in assembly beside the console's assemblies, imported when first used.
function Import-SnapIn([string]$Name) {
    if (-not (Get-Module $Name)) {
        Import-Module (Join-Path (Split-Path $PSScriptRoot) "$Name.dll") -Global
    }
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
    Import-SnapIn 'Obrotro.DeliveryServices.WebApplication.Installer'
    $application = Add-DSWebApplication -SiteId $SiteId -VirtualPath $VirtualPath -UseDeliveryServicesAppPool -ErrorAction Stop
    Set-DSFeatureInstanceProperty -FeatureInstance $application -Key 'Friendly Name' -Value $FriendlyName
    $application
}

# Removes the web application at the web site's virtual path with the services deployed in it.
function Remove-ServiceWebApplication([long]$SiteId, [string]$VirtualPath) {
    $application = (Get-DSFrameworkController).FeatureInstances | Where-Object {
        $_.PSObject.Properties['SiteId'] -and $_.SiteId -eq $SiteId -and $_.VirtualPath -eq $VirtualPath
    } | Select-Object -First 1
    if ($application) {
        Remove-DSFeatureInstance -FeatureInstance $application -RemoveChildren -Confirm:$false
    }
}

# The web.config of the service installed at the web site's virtual path.
function Get-ServiceConfigurationPath([long]$SiteId, [string]$VirtualPath) {
    $service = (Get-DSFrameworkController).FeatureInstances | Where-Object {
        $_.PSObject.Properties['SiteId'] -and $_.SiteId -eq $SiteId -and $_.VirtualPath -eq $VirtualPath
    } | Select-Object -First 1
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

Export-ModuleMember -Function Import-SnapIn, Get-ServiceInstances, Get-WebApplication, Get-ServiceInstance, Get-ServiceUrl,
    New-ServiceWebApplication, Remove-ServiceWebApplication, Get-ServiceConfigurationPath, Read-ServiceConfiguration, Edit-ServiceConfiguration,
    Get-ConfigurationElement, Get-SiteDetails
