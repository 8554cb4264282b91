# The admin console's pass-through-from-gateway (GallaVik) authentication module. Its functions
# (Get-DSGallaVikDataModel, Update-DSGallaVikGateways, Update-DSGallaVikPasswordRequired) are still to be
# written over the GallaVik protocol's feature (051); GallaVikBL runs them through the command runner.

Export-ModuleMember -Function @()
