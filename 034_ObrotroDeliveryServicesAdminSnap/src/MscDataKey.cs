namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces
{
    using System;

    /// <summary>
    /// This class hold different msc file key value required to communicate with the mmc source file  
    /// </summary>
    [Serializable]
    public enum MscDataKey
    {
        /// <summary>
        /// The is RalveVanSideBySideDeployment Deployment .
        /// </summary>
        RalveVanSideBySideDeploymentProperty,
        RalveVanSideBySideDeployment = RalveVanSideBySideDeploymentProperty
    }
}
