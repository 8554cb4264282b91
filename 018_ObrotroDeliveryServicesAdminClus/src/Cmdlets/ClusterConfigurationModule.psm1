# The admin console's server group module: joining a server group and its members, over the cluster
# service's cmdlets (077) and the configuration replication service's cmdlets (087).
# ClusterConfigurationBL runs these functions through the command runner.

# The cluster service's and the replication service's cmdlets, beside the console's assemblies.
foreach ($assembly in 'Obrotro.DeliveryServices.ClusterService.Installer.dll', 'Obrotro.DeliveryServices.ConfigurationReplication.Installer.dll') {
    $path = Join-Path (Split-Path $PSScriptRoot) $assembly
    if (Test-Path $path) { Import-Module $path }
}

function Get-DSClusterJoinServicePasscode { Get-DSClusterServiceLocalPasscode }

function Get-DSClusterJoinServiceStatus { Get-DSClusterServiceState }

function Start-DSClusterMemberJoin {
    param([Parameter(Mandatory = $true)][string]$authorizerHostName, [Parameter(Mandatory = $true)][string]$authorizerPasscode)
    Start-DSClusterJoin -AuthorizerHostName $authorizerHostName -Passcode $authorizerPasscode
}

function Get-DSClusterConfigurationUpdateState {
    param([string]$clusterMemberHostname)
    if ($clusterMemberHostname) { Get-DSConfigurationReplicationState -Hostname $clusterMemberHostname } else { Get-DSConfigurationReplicationState }
}

function Start-DSClusterConfigurationUpdate { Start-DSConfigurationReplicationClusterUpdate }

function Clear-DSClusterMemberDetailsCache { Clear-DSConfigurationReplicationClusterMemberCache }

Export-ModuleMember -Function Get-DSClusterJoinServicePasscode, Get-DSClusterJoinServiceStatus, Start-DSClusterMemberJoin,
    Get-DSClusterConfigurationUpdateState, Start-DSClusterConfigurationUpdate, Clear-DSClusterMemberDetailsCache
