# Post-install step of the server setup: records the configured roles beside the scripts' folder.
$installDir = Split-Path -Parent $PSScriptRoot
Set-Content -Path (Join-Path $installDir 'configured.txt') -Value 'Delivery Services configured'
