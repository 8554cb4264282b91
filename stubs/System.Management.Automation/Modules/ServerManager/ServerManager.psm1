# Stand-in for the Windows ServerManager PowerShell module on a machine that has no Windows roles
# and features: Get-WindowsFeature reports a feature as installed when its name is a line of the
# file that WINDOWS_FEATURES names (by default WindowsFeatures.txt in the user's local application
# data).
function Get-WindowsFeatureList {
    $file = $env:WINDOWS_FEATURES
    if (-not $file) { $file = Join-Path ([Environment]::GetFolderPath('LocalApplicationData')) 'WindowsFeatures.txt' }
    if (Test-Path $file) { Get-Content $file | Where-Object { $_ } } else { @() }
}

function Get-WindowsFeature {
    param([string[]]$Name)
    $installed = @(Get-WindowsFeatureList)
    foreach ($feature in $Name) {
        [pscustomobject]@{ Name = $feature; Installed = ($installed -contains $feature) }
    }
}

Export-ModuleMember -Function Get-WindowsFeature
