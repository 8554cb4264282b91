# The admin console's configuration replication module: the synchronisation state of this server and
# of the server group's members, over the configuration replication service's cmdlets (087).
# ConfigurationReplicationBL runs these functions through the command runner.

$path = Join-Path (Split-Path $PSScriptRoot) 'Obrotro.DeliveryServices.ConfigurationReplication.Installer.dll'
if (Test-Path $path) { Import-Module $path }

function Get-DSClusterConfigurationUpdateState {
    param([string]$clusterMemberHostname)
    if ($clusterMemberHostname) { Get-DSConfigurationReplicationState -Hostname $clusterMemberHostname } else { Get-DSConfigurationReplicationState }
}

function Start-DSClusterConfigurationUpdate { Start-DSConfigurationReplicationClusterUpdate }

function Clear-DSClusterMemberDetailsCache { Clear-DSConfigurationReplicationClusterMemberCache }

Export-ModuleMember -Function Get-DSClusterConfigurationUpdateState, Start-DSClusterConfigurationUpdate, Clear-DSClusterMemberDetailsCache
