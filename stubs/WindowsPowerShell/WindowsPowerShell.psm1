# Stand-in for the snap-in cmdlets of Windows PowerShell (Get-PSSnapin, Add-PSSnapin), which
# PowerShell 7 does not have. A registered snap-in is a module of the same name on the module path;
# adding it imports that module into the session. PowerShell loads this module by itself when a
# script calls one of the two, once its folder's parent is on PSModulePath.

function Get-PSSnapin {
    [CmdletBinding()]
    param(
        [Parameter(Position = 0)]
        [string[]] $Name = '*',
        [switch] $Registered
    )

    # A switch that a host adds without a value (new CommandParameter("Registered")) reaches a
    # script function as false but bound; a compiled cmdlet takes it as set, and so does this one.
    if ($Registered -or $PSBoundParameters.ContainsKey('Registered')) {
        Get-Module -ListAvailable -Name $Name | Sort-Object Name -Unique
    }
    else {
        Get-Module -Name $Name
    }
}

function Add-PSSnapin {
    [CmdletBinding()]
    param(
        [Parameter(Mandatory = $true, Position = 0)]
        [string[]] $Name,
        [switch] $PassThru
    )

    foreach ($snapin in $Name) {
        if (-not (Get-Module -ListAvailable -Name $snapin)) {
            Write-Error -Message "The Windows PowerShell snap-in '$snapin' is not installed on this computer." -Category InvalidArgument -TargetObject $snapin
            continue
        }

        Import-Module -Name $snapin -Global -PassThru:$PassThru
    }
}

Export-ModuleMember -Function Get-PSSnapin, Add-PSSnapin
