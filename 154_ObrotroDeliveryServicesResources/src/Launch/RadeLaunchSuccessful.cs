/*
 * A launch result that carries a RadFile string as well as the inherited remedy hints.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Models.Launch
{
    public class RadeLaunchSuccessful : LaunchResult
    {
        public string RadFile { get; set; }
    }
}
