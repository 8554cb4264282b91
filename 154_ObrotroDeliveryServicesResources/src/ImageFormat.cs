namespace Obrotro.DeliveryServices.ResourcesCommon.Models
{
    /// <summary>
    /// Png is 0 and is therefore the default for an unassigned value.
    /// </summary>
    public enum ImageFormat
    {
        Png = 0,
        Gif = 1,
        Ico = 2,

        // The names other versions of the callers use for the same members.
        Icon = Ico,

        // Formats that only some callers name: Any and Unknown stand for no particular format.
        Bmp = 3,
        Thumbnail = 4,
        Any = 5,
        Unknown = 6
    }
}
