# The admin console's legacy support module. Its functions (Enable/Disable-DSPnaSupport over the PNA
# protocol features 143/145, the site's default legacy store, the stores' password change option) are
# still to be written; LegacySupportBL runs them through the command runner.

Export-ModuleMember -Function @()
