# Stand-in for the Windows ServerManager PowerShell module on a machine that has no Windows roles
# and features: Get-WindowsFeature reports a feature as installed when its name is a line of the
# file that WINDOWS_FEATURES names (by default WindowsFeatures.txt in the user's local application
# data); Add-WindowsFeature and Remove-WindowsFeature change that file.
function Get-WindowsFeatureFile {
    $file = $env:WINDOWS_FEATURES
    if (-not $file) { $file = Join-Path ([Environment]::GetFolderPath('LocalApplicationData')) 'WindowsFeatures.txt' }
    $file
}

function Get-WindowsFeatureList {
    $file = Get-WindowsFeatureFile
    if (Test-Path $file) { Get-Content $file | Where-Object { $_ } } else { @() }
}

function Get-WindowsFeature {
    param([string[]]$Name)
    $installed = @(Get-WindowsFeatureList)
    foreach ($feature in $Name) {
        [pscustomobject]@{ Name = $feature; Installed = ($installed -contains $feature) }
    }
}

# Installs or removes features by adding their names to the file or taking them out of it; like
# Windows, the answer tells whether it succeeded and whether a restart is needed (never, here).
function Add-WindowsFeature {
    param([string[]]$Name)
    Set-WindowsFeatureList (@(Get-WindowsFeatureList) + $Name | Select-Object -Unique)
    [pscustomobject]@{ Success = $true; RestartNeeded = 'No'; FeatureResult = $Name }
}

function Remove-WindowsFeature {
    param([string[]]$Name)
    Set-WindowsFeatureList (@(Get-WindowsFeatureList) | Where-Object { $Name -notcontains $_ })
    [pscustomobject]@{ Success = $true; RestartNeeded = 'No'; FeatureResult = $Name }
}

function Set-WindowsFeatureList([string[]]$Features) {
    [IO.File]::WriteAllLines((Get-WindowsFeatureFile), [string[]]@($Features))
}

Export-ModuleMember -Function Get-WindowsFeature, Add-WindowsFeature, Remove-WindowsFeature
