namespace Obrotro.DeliveryServices.Admin.Presentation.Controls
{
    /// <summary>
    /// Size of the icon that IconAndTooltip draws.
    /// </summary>
    public enum TooltipIconSize
    {
        Small
    }
}
