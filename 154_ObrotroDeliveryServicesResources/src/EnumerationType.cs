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
    }
}
