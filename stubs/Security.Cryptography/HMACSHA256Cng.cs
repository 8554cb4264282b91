// Stand-in for the CLR Security library's HMACSHA256Cng (HMAC-SHA256 through Windows CNG), which
// no package registry serves: the same keyed hash, computed by the framework's HMACSHA256.
namespace Security.Cryptography
{
    public sealed class HMACSHA256Cng : System.Security.Cryptography.HMACSHA256
    {
    }
}
