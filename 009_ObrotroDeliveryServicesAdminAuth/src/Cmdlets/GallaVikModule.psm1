# The admin console's pass-through-from-gateway (GallaVik) authentication module: the gateways whose
# users the protocol (049) signs in and whether they need a password, kept in the authentication
# service's web.config section obrotro.deliveryservices/gallaVik (049's GallaVikSection). GallaVikBL
# runs these functions through the command runner.

# The framework's cmdlets and the services it installed (the console's shared helpers).
Import-Module (Join-Path $PSScriptRoot 'ServiceConfigurationModule.psm1')

$script:Section = 'obrotro.deliveryservices/gallaVik'

function Get-DSGallaVikDataModel {
    param([Parameter(Mandatory = $true)][long]$SiteID, [Parameter(Mandatory = $true)][string]$VirtualPath)
    $section = (Read-ServiceConfiguration $SiteID $VirtualPath).SelectSingleNode("/configuration/$script:Section")
    [pscustomobject]@{ SiteId = $SiteID; VirtualPath = $VirtualPath; FriendlyName = $VirtualPath.Trim('/'); SiteName = "$SiteID"
        PasswordRequired = -not ($section -and $section.GetAttribute('allowsPasswordlessSso') -eq 'true') }
}

# A gateway cluster a gateway: its appliances (else its own address) and its callback service.
function Update-DSGallaVikGateways {
    param([Parameter(Mandatory = $true)][long]$SiteId, [Parameter(Mandatory = $true)][string]$VirtualPath, [AllowEmptyCollection()]$Gateways = @())
    Edit-ServiceConfiguration $SiteId $VirtualPath {
        param($document)
        $clusters = Get-ConfigurationElement $document "$script:Section/clusters"
        $clusters.RemoveAll()
        foreach ($gateway in @($Gateways)) {
            $cluster = $clusters.AppendChild($document.CreateElement('add'))
            $cluster.SetAttribute('name', $gateway.Name)
            $members = $cluster.AppendChild($document.CreateElement('members'))
            $nodes = @($gateway.ClusterNodes | Where-Object { $_ })
            foreach ($node in $(if ($nodes) { $nodes } else { @($gateway.Address) })) {
                $member = $members.AppendChild($document.CreateElement('add'))
                $member.SetAttribute('name', $node)
                $member.SetAttribute('address', $node)
            }
            $services = $cluster.AppendChild($document.CreateElement('webServices'))
            if ($gateway.CallbackURL) { $services.AppendChild($document.CreateElement('add')).SetAttribute('uri', $gateway.CallbackURL) }
        }
    }
}

function Update-DSGallaVikPasswordRequired {
    param([Parameter(Mandatory = $true)][long]$SiteId, [Parameter(Mandatory = $true)][string]$VirtualPath, [Parameter(Mandatory = $true)][bool]$PasswordRequired)
    Edit-ServiceConfiguration $SiteId $VirtualPath {
        param($document)
        (Get-ConfigurationElement $document $script:Section).SetAttribute('allowsPasswordlessSso', (-not $PasswordRequired).ToString().ToLowerInvariant())
    }
}

Export-ModuleMember -Function Get-DSGallaVikDataModel, Update-DSGallaVikGateways, Update-DSGallaVikPasswordRequired
