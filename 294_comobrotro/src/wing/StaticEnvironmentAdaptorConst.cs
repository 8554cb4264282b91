/*
 * String name constants for static environment adaptor settings, kept as static readonly fields
 * rather than compile-time constants.
 */
using Obrotro.DeliveryServices.WingImpl.Adaptors;
namespace com.obrotro.wing
{
    public static class StaticEnvironmentAdaptorConst
    {
        public static readonly string SSL_KEY_STORE = "SSLKeyStore";
        public static readonly string DTD = "DTD";
        public static readonly string CONFIG = "Config";
        public static readonly string RESOURCE_FILES = "ResourceFiles";
    }
}
