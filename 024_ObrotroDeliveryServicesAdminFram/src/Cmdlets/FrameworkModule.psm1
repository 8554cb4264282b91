# The admin console's framework module: the console's own state (operation mode, whether it is
# enabled, whether it is deployed side by side with RalveVan), kept as framework properties
# through the framework's cmdlets. FrameworkBL runs these functions through the command runner.

# The framework's cmdlets, from the snap-in assembly beside the console's assemblies.
if (-not (Get-Command Get-DSFrameworkProperty -ErrorAction SilentlyContinue)) {
    Import-Module (Join-Path (Split-Path $PSScriptRoot) 'Obrotro.DeliveryServices.Framework.Commands.dll')
}

function Get-DSAdminConsoleOperationMode {
    [pscustomobject]@{ AdminConsoleOperationMode = Get-DSFrameworkProperty -Key 'AdminConsoleOperationMode' }
}

function Set-DSAdminConsoleOperationMode {
    param([Parameter(Mandatory = $true)][string]$mode)
    Set-DSFrameworkProperty -Key 'AdminConsoleOperationMode' -Value $mode
}

function Get-DSAdminConsoleIsEnabled {
    [pscustomobject]@{ AdminConsoleIsEnabled = Get-DSFrameworkProperty -Key 'AdminConsoleIsEnabled' }
}

function Set-DSAdminConsoleIsEnabled {
    param([Parameter(Mandatory = $true)][bool]$isEnabled)
    Set-DSFrameworkProperty -Key 'AdminConsoleIsEnabled' -Value $isEnabled.ToString()
}

function Get-DSIsRalveVanSideBySideDeployment {
    [pscustomobject]@{ IsRalveVanSideBySideDeployment = Get-DSFrameworkProperty -Key 'IsRalveVanSideBySideDeployment' }
}

function Set-DSIsRalveVanSideBySideDeployment {
    param([Parameter(Mandatory = $true)][bool]$isRalveVanSideBySideDeployment)
    Set-DSFrameworkProperty -Key 'IsRalveVanSideBySideDeployment' -Value $isRalveVanSideBySideDeployment.ToString()
}

Export-ModuleMember -Function Get-DSAdminConsoleOperationMode, Set-DSAdminConsoleOperationMode, Get-DSAdminConsoleIsEnabled,
    Set-DSAdminConsoleIsEnabled, Get-DSIsRalveVanSideBySideDeployment, Set-DSIsRalveVanSideBySideDeployment
