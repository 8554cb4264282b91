namespace Obrotro.DeliveryServices.ResourcesCommon.Models
{
    /// <summary>
    /// Failed is 0, so a default-initialised value reports failure rather than Full.
    /// </summary>
    public enum EnumerationType
    {
        Failed = 0,
        Partial = 1,
        Full = 2,

        // The names other versions of the callers use for the same members.
        Empty = Failed,
        EnumerationUnSuccessful = Failed,
        Comprehensive = Full,
        EnumerationSuccessful = Full,
        Unspecified = Partial,

        // Kinds of enumeration that only some callers name.
        Adhoc = 3,
        FullWithFallback = 4,
        HostedResourceCacheOnly = 5,
    }
}
