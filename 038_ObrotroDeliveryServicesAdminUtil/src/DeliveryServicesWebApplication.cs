namespace Obrotro.DeliveryServices.Admin.Utils
{
    /// <summary>
    /// A DeliveryServices Web IIS Application
    /// </summary>
    public class DeliveryServicesWebApplication : IIS.IISSiteDetails
    {
        /// <summary>
        /// The deployment folder of the web applications
        /// </summary>
        public string DeployFolder { get; set; }
    }

   
}
