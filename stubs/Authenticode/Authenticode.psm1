# Stand-in for the Authenticode signing of PowerShell scripts (Get-AuthenticodeSignature and
# Set-AuthenticodeSignature), which PowerShell has on Windows only. A signed script ends in a
# "# SIG #" block holding a CMS (PKCS #7) signature, made with the signer's code signing
# certificate, over the UTF-8 text before the block. Get-AuthenticodeSignature checks that
# signature and the signer's chain of trust (its root must be a trusted root of this machine or
# user) and answers with PowerShell's own Signature object.

$script:BeginMarker = '# SIG # Begin signature block'
$script:EndMarker = '# SIG # End signature block'
$script:CodeSigningUsage = '1.3.6.1.5.5.7.3.3'

# Error codes of the Windows trust check that Signature turns into a status.
$script:Valid = [uint32]0
$script:NotSigned = [uint32]'0x800B0100'
$script:HashMismatch = [uint32]'0x80096010'
$script:UntrustedRoot = [uint32]'0x800B0109'
$script:WrongUsage = [uint32]'0x800B0110'

function New-Signature([string]$Path, [uint32]$Error, [System.Security.Cryptography.X509Certificates.X509Certificate2]$Signer) {
    $types = [type[]]@([string], [uint32])
    $arguments = @($Path, $Error)
    if ($Signer) {
        $types += [System.Security.Cryptography.X509Certificates.X509Certificate2]
        $arguments += $Signer
    }
    $ctor = [System.Management.Automation.Signature].GetConstructor([Reflection.BindingFlags]'NonPublic,Instance', $null, $types, $null)
    $ctor.Invoke($arguments)
}

# The text before the signature block, and the block's CMS bytes (null when there is none).
function Split-SignedText([string]$Text) {
    $start = $Text.IndexOf("`n" + $script:BeginMarker)
    if ($start -lt 0) {
        return @{ Content = $Text; Cms = $null }
    }
    $lines = $Text.Substring($start + 1) -split "`r?`n"
    $end = [Array]::IndexOf($lines, $script:EndMarker)
    if ($end -lt 0) {
        $end = $lines.Length
    }
    $base64 = ($lines[1..($end - 1)] | ForEach-Object { $_.TrimStart('#').Trim() }) -join ''
    # Text after the block is content too, so adding any breaks the signature.
    $after = ($lines | Select-Object -Skip ($end + 1)) -join "`n"
    @{ Content = $Text.Substring(0, $start + 1) + $after; Cms = [Convert]::FromBase64String($base64) }
}

function Test-Signature([string]$Path) {
    $parts = Split-SignedText ([IO.File]::ReadAllText($Path))
    if ($null -eq $parts.Cms) {
        return New-Signature $Path $script:NotSigned $null
    }
    $content = [System.Security.Cryptography.Pkcs.ContentInfo]::new([Text.Encoding]::UTF8.GetBytes($parts.Content))
    $cms = [System.Security.Cryptography.Pkcs.SignedCms]::new($content, $true)
    try {
        $cms.Decode($parts.Cms)
        $cms.CheckSignature($true)
    }
    catch {
        return New-Signature $Path $script:HashMismatch $null
    }
    $signer = $cms.SignerInfos[0].Certificate
    $usages = $signer.Extensions | Where-Object { $_ -is [System.Security.Cryptography.X509Certificates.X509EnhancedKeyUsageExtension] }
    if (-not ($usages.EnhancedKeyUsages | Where-Object { $_.Value -eq $script:CodeSigningUsage })) {
        return New-Signature $Path $script:WrongUsage $signer
    }
    $chain = [System.Security.Cryptography.X509Certificates.X509Chain]::new()
    $chain.ChainPolicy.RevocationMode = 'NoCheck'
    if (-not $chain.Build($signer)) {
        return New-Signature $Path $script:UntrustedRoot $signer
    }
    New-Signature $Path $script:Valid $signer
}

function Get-AuthenticodeSignature {
    param(
        [Parameter(Mandatory = $true, Position = 0, ValueFromPipeline = $true, ValueFromPipelineByPropertyName = $true)]
        [string[]]$FilePath
    )
    process {
        foreach ($path in $FilePath) {
            Test-Signature (Resolve-Path -LiteralPath $path).ProviderPath
        }
    }
}

function Set-AuthenticodeSignature {
    param(
        [Parameter(Mandatory = $true, Position = 0)]
        [string[]]$FilePath,
        [Parameter(Mandatory = $true, Position = 1)]
        [System.Security.Cryptography.X509Certificates.X509Certificate2]$Certificate
    )
    foreach ($path in $FilePath) {
        $fullPath = (Resolve-Path -LiteralPath $path).ProviderPath
        $content = (Split-SignedText ([IO.File]::ReadAllText($fullPath))).Content
        if (-not $content.EndsWith("`n")) {
            $content += "`n"
        }
        $cms = [System.Security.Cryptography.Pkcs.SignedCms]::new(
            [System.Security.Cryptography.Pkcs.ContentInfo]::new([Text.Encoding]::UTF8.GetBytes($content)), $true)
        $cms.ComputeSignature([System.Security.Cryptography.Pkcs.CmsSigner]::new($Certificate))
        $base64 = [Convert]::ToBase64String($cms.Encode())
        $lines = for ($i = 0; $i -lt $base64.Length; $i += 64) { '# ' + $base64.Substring($i, [Math]::Min(64, $base64.Length - $i)) }
        $block = (@($script:BeginMarker) + $lines + @($script:EndMarker)) -join "`n"
        [IO.File]::WriteAllText($fullPath, $content + $block + "`n")
        Test-Signature $fullPath
    }
}

Export-ModuleMember -Function Get-AuthenticodeSignature, Set-AuthenticodeSignature
