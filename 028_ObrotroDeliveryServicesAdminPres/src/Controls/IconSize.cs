namespace Obrotro.DeliveryServices.Admin.Presentation.Controls
{
    /// <summary>
    /// Size of the icon that IconAndText draws.
    /// </summary>
    public enum IconSize
    {
        Small
    }
}
