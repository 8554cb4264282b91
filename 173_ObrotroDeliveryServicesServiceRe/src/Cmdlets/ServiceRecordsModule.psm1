# The admin console's service records module: a store's service record feature and its endpoints.
# StoreServiceRecordBL runs these functions through the command runner. Its functions are still to be written.

Export-ModuleMember -Function @()
