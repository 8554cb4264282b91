# The admin console's farms module: a store's farm set (the WING farms that the store gets its
# resources from) and the store's user farm mappings, both kept in the store service's web.config
# (sections obrotro.deliveryservices/wing/farmsets and obrotro.deliveryservices/resourcesCommon).
# StoresBL runs these functions through the command runner.

# The framework's cmdlets, from the snap-in assembly beside the console's assemblies.
if (-not (Get-Command Get-DSFrameworkController -ErrorAction SilentlyContinue)) {
    Import-Module (Join-Path (Split-Path $PSScriptRoot) 'Obrotro.DeliveryServices.Framework.Commands.dll')
}

# The console's XML service transports (under each of their names) as a WING farm setting names them.
$script:Transports = @{ Http = 'HTTP'; Https = 'HTTPS'; SslRelay = 'SSL'; Relay = 'SSL'; RelayHttps = 'SSL' }

# The web.config of the service that the framework installed at the web site's virtual path.
function Get-ServiceConfigurationPath([long]$SiteId, [string]$VirtualPath) {
    $service = (Get-DSFrameworkController).FeatureInstances | Where-Object {
        $_.PSObject.Properties['SiteId'] -and $_.SiteId -eq $SiteId -and $_.VirtualPath -eq $VirtualPath
    } | Select-Object -First 1
    if (-not $service) {
        throw "No service is installed at '$VirtualPath' of web site $SiteId."
    }
    Join-Path $service.InstallPath 'web.config'
}

function Update-DSFarmSet {
    param(
        [Parameter(Mandatory = $true)][long]$IISSiteId,
        [Parameter(Mandatory = $true)][string]$VirtualPath,
        [Parameter(Mandatory = $true)]$Farmset
    )
    $path = Get-ServiceConfigurationPath $IISSiteId $VirtualPath
    $configuration = [xml](Get-Content -Raw $path)
    $farmsets = $configuration.SelectSingleNode('/configuration/obrotro.deliveryservices/wing/farmsets')
    $element = $farmsets.ChildNodes | Where-Object { $_.LocalName -eq 'farmset' -and $_.GetAttribute('name') -eq $Farmset.Name }
    if (-not $element) {
        $element = $farmsets.AppendChild($configuration.CreateElement('farmset'))
    }
    $element.RemoveAll()
    $element.SetAttribute('name', $Farmset.Name)
    # Farm1, Farm2, ...: the farm's servers, then its options, as WING reads a farm setting.
    $number = 0
    foreach ($farm in $Farmset.Farms) {
        $options = @($farm.Servers) + @(
            "Name:$($farm.FarmName)"
            if ($farm.Port) { "XMLPort:$($farm.Port)" }
            "Transport:$($script:Transports["$($farm.TransportType)"])"
            if ($farm.SSLRelayPort) { "SSLRelayPort:$($farm.SSLRelayPort)" }
            "LoadBalance:$(if ($farm.LoadBalance) { 'On' } else { 'Off' })"
            "FarmType:$($farm.FarmType)")
        $setting = $element.AppendChild($configuration.CreateElement('add'))
        $setting.SetAttribute('key', 'Farm' + (++$number))
        $setting.SetAttribute('value', $options -join ',')
    }
    $configuration.Save($path)
}

function Get-DSUserMappings {
    param(
        [Parameter(Mandatory = $true)][long]$SiteId,
        [Parameter(Mandatory = $true)][string]$VirtualPath
    )
    $configuration = [xml](Get-Content -Raw (Get-ServiceConfigurationPath $SiteId $VirtualPath))
    $mappings = foreach ($mapping in $configuration.SelectNodes('/configuration/obrotro.deliveryservices/resourcesCommon/resourcesWingConfigurations/resourcesWingConfiguration/userFarmMappings/userFarmMapping')) {
        [pscustomobject]@{
            Name = $mapping.GetAttribute('name')
            Groups = @($mapping.SelectNodes('groups/group') | ForEach-Object { $_.GetAttribute('name') })
            EquivalentFarmSets = @($mapping.SelectNodes('equivalentFarmSets/equivalentFarmSet') | ForEach-Object { $_.GetAttribute('name') })
        }
    }
    # One list of the mappings (empty when the store maps no users to farms).
    , @($mappings)
}

Export-ModuleMember -Function Update-DSFarmSet, Get-DSUserMappings
