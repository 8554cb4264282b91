/*
 * Builds self-signed certificates through PowerShell on a temporary installation that is created
 * with each test instance and disposed afterwards. The script prints the subject, the issuer, the
 * signature algorithm, the key size in bits and whether the expiry date matches. A second call
 * with a 1024-bit key and provider type 13 is expected to fail with ArgumentOutOfRangeException as
 * the inner exception.
 */
using System;
using Xunit;

namespace Framework.Tests
{
    /// <summary>
    /// The self-signed certificates that New-DSCertificate makes, in PowerShell 7 (the cmdlet itself
    /// stops on Linux where it sets the friendly name, see the notes).
    /// </summary>
    public class CertificateTests : IDisposable
    {
        private readonly FrameworkHost host = new FrameworkHost();

        public void Dispose()
        {
            host.Dispose();
        }

        [Fact]
        public void SelfSignedCertificateHasItsOwnKeyOfTheAskedLengthAndAlgorithm()
        {
            string output = host.Pwsh(@"
Add-Type -Path ./Obrotro.DeliveryServices.Security.dll
$type = [Obrotro.DeliveryServices.Security.Certificates.SelfSignedCertificate]
$cert = $type::Create('CN=store.example', [DateTime]::Today.AddYears(2), 3072, 'sha384', $type::DefaultProviderType, $true)
'cert:' + $cert.Subject + '|' + $cert.Issuer + '|' + $cert.SignatureAlgorithm.FriendlyName + '|' + [System.Security.Cryptography.X509Certificates.RSACertificateExtensions]::GetRSAPrivateKey($cert).ExportParameters($false).Modulus.Length * 8 + '|' + ($cert.NotAfter.Date -eq [DateTime]::Today.AddYears(2))
try { $type::Create('CN=dss', [DateTime]::Today.AddYears(1), 1024, 'sha256', 13, $true) } catch { 'refused:' + $_.Exception.InnerException.GetType().Name }");

            // Subject equals issuer, which shows the certificate signed itself. The key length of
            // 3072 comes from a 384-byte modulus times 8.
            Assert.Contains("cert:CN=store.example|CN=store.example|sha384RSA|3072|True", output);
            Assert.Contains("refused:ArgumentOutOfRangeException", output);
        }
    }
}
