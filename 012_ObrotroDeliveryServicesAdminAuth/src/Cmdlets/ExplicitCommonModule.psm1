# The admin console's explicit (user name and password) authentication module: the domains that users
# sign in to and the password options, kept in the authentication service's web.config section
# obrotro.deliveryservices/explicitBL (057's ExplicitSectionHandler). ExplicitCommonBL runs these
# functions through the command runner.

# The framework's cmdlets and the services it installed (the console's shared helpers).
Import-Module (Join-Path $PSScriptRoot 'ServiceConfigurationModule.psm1')

$script:Section = 'obrotro.deliveryservices/explicitBL'

function Get-DSExplicitCommonDataModel {
    param([Parameter(Mandatory = $true)][long]$SiteID, [Parameter(Mandatory = $true)][string]$VirtualPath)
    $document = Read-ServiceConfiguration $SiteID $VirtualPath
    $explicit = Get-ConfigurationElement $document $script:Section
    $domains = $explicit.SelectSingleNode('domainSelection')
    $change = $explicit.GetAttribute('allowUserPasswordChange')
    # The default domain comes as an object of its own, as GetExplicitCommonDataModelCommand reads it.
    [pscustomobject]@{
        SiteId = $SiteID; VirtualPath = $VirtualPath; FriendlyName = $VirtualPath.Trim('/'); SiteName = "$SiteID"
        Domains = @(if ($domains) { $domains.SelectNodes('add') | ForEach-Object { $_.GetAttribute('domain') } })
        DefaultDomain = [pscustomobject]@{ DefaultDomain = $(if ($domains) { $domains.GetAttribute('default') } else { '' }) }
        AllowUserToChangePassword = $(if ($change) { $change } else { 'Never' })
    }
}

function Update-DSDomains {
    param([Parameter(Mandatory = $true)][long]$SiteId, [Parameter(Mandatory = $true)][string]$VirtualPath,
        [AllowEmptyCollection()][string[]]$Domains = @(), [string]$DefaultDomain)
    Edit-ServiceConfiguration $SiteId $VirtualPath {
        param($document)
        $selection = Get-ConfigurationElement $document "$script:Section/domainSelection"
        $selection.RemoveAll()
        if ($DefaultDomain) { $selection.SetAttribute('default', $DefaultDomain) }
        foreach ($domain in $Domains) {
            $selection.AppendChild($document.CreateElement('add')).SetAttribute('domain', $domain)
        }
    }
}

function Update-DSPasswordOptions {
    param([Parameter(Mandatory = $true)][long]$SiteId, [Parameter(Mandatory = $true)][string]$VirtualPath,
        [Parameter(Mandatory = $true)][ValidateSet('Always', 'ExpiredOnly', 'Never')][string]$AllowUserToChangePassword,
        [Parameter(Mandatory = $true)][ValidateSet('Windows', 'Custom', 'Never')][string]$ShowPasswordExpiryWarning)
    Edit-ServiceConfiguration $SiteId $VirtualPath {
        param($document)
        $explicit = Get-ConfigurationElement $document $script:Section
        $explicit.SetAttribute('allowUserPasswordChange', $AllowUserToChangePassword)
        $explicit.SetAttribute('showPasswordExpiryWarning', $ShowPasswordExpiryWarning)
    }
}

Export-ModuleMember -Function Get-DSExplicitCommonDataModel, Update-DSDomains, Update-DSPasswordOptions
