# Test stand-in for the IIS reads of the web cmdlets (190's Get-DSWebSite and Get-DSCanCreateWebApp),
# which stop in pwsh on Linux (WebManager8 builds NTAccount objects: "Windows Principal functionality is
# not supported on this platform"). Functions shadow cmdlets, so the console's modules read this one web
# site instead: Default Web Site (id 1) at https://server.example.test/, whose applications are the
# web applications that the framework records. Creating or removing anything still goes to IIS.

# The framework's cmdlets, from the snap-in assembly beside the console's assemblies.
if (-not (Get-Command Get-DSFrameworkController -ErrorAction SilentlyContinue)) {
    Import-Module (Join-Path (Split-Path $PSScriptRoot) 'Obrotro.DeliveryServices.Framework.Commands.dll')
}

function Get-DSWebSite {
    param([long]$SiteId)
    $applications = @((Get-DSFrameworkController).FeatureInstances | Where-Object { $_.PSObject.Properties['SiteId'] -and $_.SiteId -eq 1 } |
        ForEach-Object { [pscustomobject]@{ VirtualPath = $_.VirtualPath; Name = $_.VirtualPath; AppPool = 'Obrotro Delivery Services'; Folder = $_.InstallPath } })
    $binding = [pscustomobject]@{ Protocol = 'https'; Host = 'server.example.test'; Port = 443; BaseUrl = 'https://server.example.test/'; Certificate = $null }
    [pscustomobject]@{ Name = 'Default Web Site'; Id = 1; Applications = $applications; Bindings = @($binding) } | Where-Object { -not $SiteId -or $_.Id -eq $SiteId }
}

function Get-DSCanCreateWebApp {
    param([long]$SiteId, [string]$VirtualPath)
    -not ((Get-DSWebSite -SiteId $SiteId).Applications | Where-Object { $_.VirtualPath -eq $VirtualPath })
}

Export-ModuleMember -Function Get-DSWebSite, Get-DSCanCreateWebApp
