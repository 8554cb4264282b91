# The cluster service's cluster configuration module: the members of the cluster (host name,
# server name and the thumbprint of the member's synchronisation certificate) in the configuration
# file of this server's cluster management feature instance (the clusterInformation section that
# the cluster management configuration reads), and the host base URL and IIS web site that the
# cluster shares (kept in the framework controller's property bag). ClusterConfigurationBL runs
# these functions through the command runner.

# The framework's cmdlets, from the snap-in assembly beside the console's assemblies.
if (-not (Get-Command Get-DSFrameworkController -ErrorAction SilentlyContinue)) {
    Import-Module (Join-Path (Split-Path $PSScriptRoot) 'Obrotro.DeliveryServices.Framework.Commands.dll')
}

$script:ClusterManagementClassId = [Guid]'4A9F261E-DB72-4980-A8CA-09E81927A766'
$script:HostBaseUrlKey = 'HostBaseUrl'
$script:SiteIdKey = 'IISSiteId'
$script:SectionType = 'Obrotro.DeliveryServices.Features.ClusterManagement.Configuration.SectionHandler, Obrotro.DeliveryServices.Features.ClusterManagement.Configuration'

# The cluster element of the cluster management instance's configuration file, with the file's path.
function Get-ClusterElement {
    # Other processes change the framework too: read it afresh.
    [Obrotro.DeliveryServices.Framework.Install.DSRegistry]::Close()
    $instance = (Get-DSFrameworkController).GetInstancesOfClass($script:ClusterManagementClassId) | Select-Object -First 1
    if (-not $instance) {
        throw 'The cluster management feature is not installed on this server.'
    }
    $file = $instance.ConfigLocation
    $document = New-Object System.Xml.XmlDocument
    if (Test-Path $file) {
        $document.Load($file)
    } else {
        $document.AppendChild($document.CreateElement('configuration')) | Out-Null
    }
    $configuration = $document.DocumentElement
    if (-not $configuration.SelectSingleNode('obrotro.deliveryservices/clusterInformation')) {
        $sections = $configuration.SelectSingleNode('configSections')
        if (-not $sections) {
            $sections = $configuration.PrependChild($document.CreateElement('configSections'))
        }
        $group = $sections.SelectSingleNode("sectionGroup[@name='obrotro.deliveryservices']")
        if (-not $group) {
            $group = $sections.AppendChild($document.CreateElement('sectionGroup'))
            $group.SetAttribute('name', 'obrotro.deliveryservices')
        }
        $section = $group.AppendChild($document.CreateElement('section'))
        $section.SetAttribute('name', 'clusterInformation')
        $section.SetAttribute('type', $script:SectionType)
        $settings = $configuration.SelectSingleNode('obrotro.deliveryservices')
        if (-not $settings) {
            $settings = $configuration.AppendChild($document.CreateElement('obrotro.deliveryservices'))
        }
        $settings.AppendChild($document.CreateElement('clusterInformation')).AppendChild($document.CreateElement('cluster')) | Out-Null
    }
    [pscustomobject]@{ File = $file; Cluster = $configuration.SelectSingleNode('obrotro.deliveryservices/clusterInformation/cluster') }
}

function Save-ClusterElement {
    param($element)
    New-Item -ItemType Directory -Force -Path (Split-Path $element.File) | Out-Null
    $element.Cluster.OwnerDocument.Save($element.File)
}

function Get-ClusterMember {
    param($element, [string]$hostName)
    @($element.Cluster.SelectNodes('member')) | Where-Object { $_.GetAttribute('hostname') -eq $hostName } | Select-Object -First 1
}

function Add-ClusterMemberElement {
    param($element, [string]$hostName, [string]$serverName, [string]$certificateThumbprint)
    $member = Get-ClusterMember $element $hostName
    if (-not $member) {
        $member = $element.Cluster.AppendChild($element.Cluster.OwnerDocument.CreateElement('member'))
    }
    $member.SetAttribute('hostname', $hostName)
    $member.SetAttribute('servername', $serverName)
    $member.SetAttribute('certificateThumbprint', $certificateThumbprint)
}

function Set-ClusterHostBaseUrl {
    param([string]$hostBaseUrl, [long]$siteId)
    Set-DSFrameworkProperty -Key $script:HostBaseUrlKey -Value $hostBaseUrl
    Set-DSFrameworkProperty -Key $script:SiteIdKey -Value $siteId.ToString()
}

function Get-DSClusterMembersName {
    $element = Get-ClusterElement
    [pscustomobject]@{ Hostnames = @($element.Cluster.SelectNodes('member') | ForEach-Object { $_.GetAttribute('hostname') }) }
}

function Get-DSClusterMembersCount {
    $element = Get-ClusterElement
    [pscustomobject]@{ MembersCount = @($element.Cluster.SelectNodes('member')).Count }
}

function Get-DSClusterMemberCertificateThumbprint {
    param([Parameter(Mandatory = $true)][string]$hostName)
    $member = Get-ClusterMember (Get-ClusterElement) $hostName
    if ($member) {
        [pscustomobject]@{ CertificateThumbprint = $member.GetAttribute('certificateThumbprint') }
    }
}

function Add-DSClusterMember {
    param([Parameter(Mandatory = $true)][string]$hostName, [Parameter(Mandatory = $true)][string]$serverName, [Parameter(Mandatory = $true)][string]$certificateThumbprint)
    $element = Get-ClusterElement
    Add-ClusterMemberElement $element $hostName $serverName $certificateThumbprint
    Save-ClusterElement $element
}

function Remove-DSClusterMember {
    param([Parameter(Mandatory = $true)][string]$hostName)
    $element = Get-ClusterElement
    $member = Get-ClusterMember $element $hostName
    if ($member) {
        $element.Cluster.RemoveChild($member) | Out-Null
        Save-ClusterElement $element
    }
}

function Set-DSNewClusterEnvironment {
    param([Parameter(Mandatory = $true)][string]$hostBaseUrl, [Parameter(Mandatory = $true)][string]$hostname,
        [Parameter(Mandatory = $true)][string]$servername, [Parameter(Mandatory = $true)][long]$siteId)
    # This server alone, with a new synchronisation certificate in the Delivery Services store.
    $certificate = New-DSCertificate -X500 "CN=$hostname" -FriendlyName 'SynchronizationService' -Expires (Get-Date).AddYears(5) -Store -ErrorAction Stop
    $element = Get-ClusterElement
    $element.Cluster.RemoveAll()
    Add-ClusterMemberElement $element $hostname $servername $certificate.Thumbprint
    Save-ClusterElement $element
    Set-ClusterHostBaseUrl $hostBaseUrl $siteId
}

function Set-DSJoinClusterEnvironment {
    param([Parameter(Mandatory = $true)][string]$hostBaseUrl, [Parameter(Mandatory = $true)][long]$siteId,
        [Parameter(Mandatory = $true)][string]$authorizerServerName, [Parameter(Mandatory = $true)][string]$authorizerHostname,
        [Parameter(Mandatory = $true)][string]$joinerServerName, [Parameter(Mandatory = $true)][string]$joinerHostname,
        [Parameter(Mandatory = $true)][string]$authorizerCertificateThumbprint, [Parameter(Mandatory = $true)][string]$joinerCertificateThumbprint)
    # This server and the authorizer; the rest of the cluster comes with the authorizer's configuration.
    $element = Get-ClusterElement
    $element.Cluster.RemoveAll()
    Add-ClusterMemberElement $element $authorizerHostname $authorizerServerName $authorizerCertificateThumbprint
    Add-ClusterMemberElement $element $joinerHostname $joinerServerName $joinerCertificateThumbprint
    Save-ClusterElement $element
    Set-ClusterHostBaseUrl $hostBaseUrl $siteId
}

function Remove-DSClusterEnvironment {
    $element = Get-ClusterElement
    $element.Cluster.RemoveAll()
    Save-ClusterElement $element
    Remove-DSFrameworkProperty -Key $script:HostBaseUrlKey -ErrorAction SilentlyContinue
    Remove-DSFrameworkProperty -Key $script:SiteIdKey -ErrorAction SilentlyContinue
}

#region The admin console's server group functions (its ClusterConfigurationBL, 018, runs this module too)

# The cluster service's and the configuration replication service's cmdlets (077, 087), beside the
# console's assemblies.
function Import-ServiceCmdlets {
    foreach ($assembly in 'Obrotro.DeliveryServices.ClusterService.Installer', 'Obrotro.DeliveryServices.ConfigurationReplication.Installer') {
        if (-not (Get-Module $assembly)) {
            Import-Module (Join-Path (Split-Path $PSScriptRoot) "$assembly.dll")
        }
    }
}

# The cluster service (the join service): the Windows service that Add-DSClusterService installs (076's
# Constants.WindowsServiceName).
$script:ClusterServiceName = 'ObrotroClusterService'

# The members as ClusterConfigurationBL reads them: one table each.
function Get-DSClusterSummary {
    $element = Get-ClusterElement
    [pscustomobject]@{ Members = @($element.Cluster.SelectNodes('member') | ForEach-Object {
        @{ Hostname = $_.GetAttribute('hostname'); Servername = $_.GetAttribute('servername'); CertificateThumbprint = $_.GetAttribute('certificateThumbprint') }
    }) }
}

# Each member's version, as its configuration replication service reports it.
function Get-DSClusterMemberVersions {
    Import-ServiceCmdlets
    foreach ($hostname in (Get-DSClusterMembersName).Hostnames) {
        [pscustomobject]@{ Hostname = $hostname; Version = "$(Get-DSConfigurationReplicationVersion -Hostname $hostname)" }
    }
}

# The upgrade is complete when no member runs an older version than this server.
function Get-DSClusterUpgradeStatus {
    $local = [Obrotro.DeliveryServices.Framework.Abstractions.FrameworkControllerBase]::FrameworkVersion
    $older = @(Get-DSClusterMemberVersions | Where-Object { [version]$_.Version -lt $local })
    [pscustomobject]@{ ClusterUpgradeStatus = $older.Count -eq 0 }
}

function Set-DSClusterAddress {
    param([Parameter(Mandatory = $true)][string]$newHostBaseUrl)
    Set-DSFrameworkProperty -Key $script:HostBaseUrlKey -Value $newHostBaseUrl
}

function Start-DSClusterJoinService {
    Start-DSService -Name $script:ClusterServiceName -Confirm:$false -ErrorAction Stop
    [pscustomobject]@{ IsServiceRunning = $true }
}

function Stop-DSClusterJoinService {
    Stop-DSService -Name $script:ClusterServiceName -Confirm:$false -ErrorAction Stop
}

function Get-DSClusterJoinServicePasscode {
    Import-ServiceCmdlets
    [pscustomobject]@{ Response = [psobject](Get-DSClusterServiceLocalPasscode -ErrorAction Stop) }
}

function Get-DSClusterJoinServiceStatus {
    Import-ServiceCmdlets
    [pscustomobject]@{ Status = [psobject](Get-DSClusterServiceState -ErrorAction Stop) }
}

function Start-DSClusterMemberJoin {
    param([Parameter(Mandatory = $true)][string]$authorizerHostName, [Parameter(Mandatory = $true)][string]$authorizerPasscode)
    Import-ServiceCmdlets
    [pscustomobject]@{ Response = [psobject](Start-DSClusterJoin -AuthorizerHostName $authorizerHostName -Passcode $authorizerPasscode -ErrorAction Stop) }
}

#endregion

Export-ModuleMember -Function Get-DSClusterMembersName, Get-DSClusterMembersCount, Get-DSClusterMemberCertificateThumbprint,
    Add-DSClusterMember, Remove-DSClusterMember, Set-DSNewClusterEnvironment, Set-DSJoinClusterEnvironment, Remove-DSClusterEnvironment,
    Get-DSClusterSummary, Get-DSClusterMemberVersions, Get-DSClusterUpgradeStatus, Set-DSClusterAddress, Start-DSClusterJoinService,
    Stop-DSClusterJoinService, Get-DSClusterJoinServicePasscode, Get-DSClusterJoinServiceStatus, Start-DSClusterMemberJoin
