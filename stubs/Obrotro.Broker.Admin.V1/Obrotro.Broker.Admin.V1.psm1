# Stand-in for the farm broker's administration snap-in, with only the desktop policy cmdlets that
# the group policy provider's farm drive calls and the desktop group lookup of its filters. The
# farm's services are not on this machine: each controller's policy blob (as Import-BrokerDesktopPolicy
# gets it and Export-BrokerDesktopPolicy gives it back) is kept in the file <AdminAddress>.policy in
# the folder that BROKER_POLICY_ROOT names, by default BrokerPolicies in the user's local application
# data. A controller with no file has no policies: the export gives nothing. Its desktop groups are
# the rows of <AdminAddress>.groups in the same folder, a CSV file with the columns UUID and Name.

function Get-PolicyFile([string] $AdminAddress) {
    $folder = $env:BROKER_POLICY_ROOT
    if (-not $folder) {
        $folder = Join-Path ([Environment]::GetFolderPath('LocalApplicationData')) 'BrokerPolicies'
    }

    $name = $AdminAddress
    foreach ($invalid in [IO.Path]::GetInvalidFileNameChars()) {
        $name = $name.Replace($invalid, '_')
    }

    Join-Path $folder ($name + '.policy')
}

function Export-BrokerDesktopPolicy {
    [CmdletBinding()]
    param(
        [string] $AdminAddress = 'localhost'
    )

    $file = Get-PolicyFile $AdminAddress
    if (Test-Path -LiteralPath $file) {
        # The blob is one object, not a stream of bytes.
        , [IO.File]::ReadAllBytes($file)
    }
}

function Import-BrokerDesktopPolicy {
    [CmdletBinding()]
    param(
        [Parameter(Mandatory = $true)]
        [byte[]] $Policy,
        [string] $AdminAddress = 'localhost'
    )

    $file = Get-PolicyFile $AdminAddress
    $null = New-Item -ItemType Directory -Force -Path (Split-Path -Parent $file)
    [IO.File]::WriteAllBytes($file, $Policy)
}

function Get-BrokerDesktopGroup {
    [CmdletBinding()]
    param(
        [string] $Name = '*',
        [guid] $UUID,
        [string] $AdminAddress = 'localhost'
    )

    $anyUuid = -not $PSBoundParameters.ContainsKey('UUID')
    $file = [IO.Path]::ChangeExtension((Get-PolicyFile $AdminAddress), '.groups')
    if (Test-Path -LiteralPath $file) {
        Import-Csv -LiteralPath $file |
            Where-Object { $_.Name -like $Name -and ($anyUuid -or [guid] $_.UUID -eq $UUID) } |
            ForEach-Object { [pscustomobject] @{ UUID = [guid] $_.UUID; Name = $_.Name } }
    }
}

Export-ModuleMember -Function Export-BrokerDesktopPolicy, Import-BrokerDesktopPolicy, Get-BrokerDesktopGroup
