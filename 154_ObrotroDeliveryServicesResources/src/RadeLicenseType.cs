namespace Obrotro.DeliveryServices.ResourcesCommon.Models
{
    /// <summary>
    /// Numbering starts at 1, so the default value 0 matches no named member.
    /// </summary>
    public enum RadeLicenseType
    {
        Online = 1,
        Offline = 2,
        OnlineStreaming = 3,
        OfflineStreaming = 4,

        // Licence types that only some callers name.
        LicenseOrder = 5,
        NamedUser = 6,
        PendingLicense = 7,
        TokenPool = 8,
    }
}
