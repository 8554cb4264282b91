# The configuration replication module: what the configuration replication service changes on this
# server to take on another member's configuration (feature classes, feature instances and their
# properties, through the framework's cmdlets), and the cluster members' certificate thumbprints
# (from this server's cluster management feature instance, as the cluster configuration module
# keeps them). ConfigurationReaderBL and ConfigurationWriterBL run these functions through the
# command runner.

# The framework's cmdlets, from the snap-in assembly beside the service's assemblies.
if (-not (Get-Command Get-DSFrameworkController -ErrorAction SilentlyContinue)) {
    Import-Module (Join-Path (Split-Path $PSScriptRoot) 'Obrotro.DeliveryServices.Framework.Commands.dll')
}

$script:ClusterManagementClassId = [Guid]'4A9F261E-DB72-4980-A8CA-09E81927A766'

function Get-FrameworkController {
    # The service changes the framework from its own process too: read it afresh.
    [Obrotro.DeliveryServices.Framework.Install.DSRegistry]::Close()
    Get-DSFrameworkController
}

function ConvertTo-Dictionary {
    param($values, [switch]$ReadOnly)
    $dictionary = New-Object 'System.Collections.Generic.Dictionary[string,string]'
    if ($values) {
        foreach ($key in $values.Keys) { $dictionary[$key] = $values[$key] }
    }
    if ($ReadOnly) {
        return ,(New-Object 'Obrotro.DeliveryServices.CoreUtilities.ReadOnlyDictionary[string,string]' (,$dictionary))
    }
    ,$dictionary
}

function Install-DSFeatureClasses {
    param([Parameter(Mandatory = $true)][string[]]$featurePackages)
    foreach ($package in $featurePackages) {
        Install-DSFeatureClass -File $package -ErrorAction Stop
    }
}

function UnInstall-DSFeatureClasses {
    param([Parameter(Mandatory = $true)][Guid[]]$featureTypes)
    foreach ($type in $featureTypes) {
        Uninstall-DSFeatureClass -Type $type -Confirm:$false -ErrorAction Stop
    }
}

function Add-DSFeatureInstances {
    param([Parameter(Mandatory = $true)][object[]]$instances)
    foreach ($instance in $instances) {
        $controller = Get-FrameworkController
        $class = $controller.FeatureClasses | Where-Object { $_.Name -eq $instance.Name } | Select-Object -First 1
        if (-not $class) {
            throw "The feature class $($instance.Name) is not installed on this server."
        }
        # The parent is the instance that the creating cmdlet's parent parameter named.
        $parent = $null
        $command = Get-Command $instance.CmdletName -ErrorAction SilentlyContinue
        if ($command -and $command.ImplementingType) {
            foreach ($property in $command.ImplementingType.GetProperties()) {
                foreach ($attribute in $property.GetCustomAttributes([Obrotro.DeliveryServices.Framework.Deployment.Cmdlets.ParentInstanceIdAttribute], $true)) {
                    if ($instance.Parameters -and $instance.Parameters[$attribute.ParameterName]) {
                        $parent = $controller.GetInstance([Guid]$instance.Parameters[$attribute.ParameterName])
                    }
                }
            }
        }
        # The same instance as the other member's, under its Id.
        $properties = New-Object Obrotro.DeliveryServices.Framework.Feature.Data.InstanceProperties (ConvertTo-Dictionary $instance.Data),
            (ConvertTo-Dictionary $instance.ReadOnlyData -ReadOnly), (ConvertTo-Dictionary $instance.Parameters -ReadOnly)
        $controller.CreateInstance($class, $parent, $properties, [Guid]$instance.DefinedInstanceId) | Out-Null
        $controller.Save()
    }
}

function Remove-DSFeatureInstances {
    param([Parameter(Mandatory = $true)][Guid[]]$featureInstances)
    [Obrotro.DeliveryServices.Framework.Install.DSRegistry]::Close()
    foreach ($id in $featureInstances) {
        Remove-DSFeatureInstance -FeatureInstanceId $id -Confirm:$false -ErrorAction Stop
    }
}

function Set-DSFeatureInstanceProperties {
    param([Parameter(Mandatory = $true)][object[]]$instances)
    [Obrotro.DeliveryServices.Framework.Install.DSRegistry]::Close()
    foreach ($instance in $instances) {
        foreach ($key in $instance.Data.Keys) {
            Set-DSFeatureInstanceProperty -FeatureInstanceId $instance.InstanceId -Key $key -Value $instance.Data[$key] -ErrorAction Stop
        }
    }
}

function Get-DSCmdletParameters {
    param([Parameter(Mandatory = $true)][string]$cmdletName)
    (Get-Command $cmdletName).Parameters.Keys
}

function Get-DSCertificateMemberThumbprints {
    # Host name to thumbprint, for each member of this server's cluster.
    $thumbprints = @{}
    $instance = (Get-FrameworkController).GetInstancesOfClass($script:ClusterManagementClassId) | Select-Object -First 1
    if ($instance -and (Test-Path $instance.ConfigLocation)) {
        foreach ($member in ([xml](Get-Content -Raw $instance.ConfigLocation)).SelectNodes('configuration/obrotro.deliveryservices/clusterInformation/cluster/member')) {
            $thumbprints[$member.GetAttribute('hostname')] = $member.GetAttribute('certificateThumbprint')
        }
    }
    [pscustomobject]@{ CertificateThumbprints = $thumbprints }
}

#region The admin console's synchronisation functions (its ConfigurationReplicationBL, 018, runs this module too)

# The configuration replication service's cmdlets (087), beside the assemblies.
function Import-ReplicationCmdlets {
    if (-not (Get-Module 'Obrotro.DeliveryServices.ConfigurationReplication.Installer')) {
        Import-Module (Join-Path (Split-Path $PSScriptRoot) 'Obrotro.DeliveryServices.ConfigurationReplication.Installer.dll')
    }
}

# The synchronisation state of this server, or of the member at the host name.
function Get-DSClusterConfigurationUpdateState {
    param([string]$clusterMemberHostname)
    Import-ReplicationCmdlets
    $state = if ($clusterMemberHostname) { Get-DSConfigurationReplicationState -Hostname $clusterMemberHostname -ErrorAction Stop } else { Get-DSConfigurationReplicationState -ErrorAction Stop }
    [pscustomobject]@{ UpdateState = [psobject]$state }
}

function Start-DSClusterConfigurationUpdate {
    Import-ReplicationCmdlets
    Start-DSConfigurationReplicationClusterUpdate -ErrorAction Stop
}

function Clear-DSClusterMemberDetailsCache {
    Import-ReplicationCmdlets
    Clear-DSConfigurationReplicationClusterMemberCache -ErrorAction Stop
}

#endregion

Export-ModuleMember -Function Install-DSFeatureClasses, UnInstall-DSFeatureClasses, Add-DSFeatureInstances, Remove-DSFeatureInstances,
    Set-DSFeatureInstanceProperties, Get-DSCmdletParameters, Get-DSCertificateMemberThumbprints, Get-DSClusterConfigurationUpdateState,
    Start-DSClusterConfigurationUpdate, Clear-DSClusterMemberDetailsCache
