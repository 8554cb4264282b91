namespace Obrotro.DeliveryServices.ResourcesCommon.Models
{
    /// <summary>
    /// Png is 0 and is therefore the default for an unassigned value.
    /// </summary>
    public enum ImageFormat
    {
        Png = 0,
        Gif = 1,
        Ico = 2
    }
}
