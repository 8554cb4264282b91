# The admin console's desktop appliance module: the authentication certificate of the desktop appliance
# sites. DesktopApplianceBL runs these functions through the command runner. Its functions are still to be written.

Export-ModuleMember -Function @()
