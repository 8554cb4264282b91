/*
 * Carries the input for creating a store: the base site-creation data built from the host base URL
 * and IIS site, plus a farmset and a synchronization option.
 */
#region

using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Wing.Model;

#endregion

namespace Obrotro.DeliveryServices.Admin.Stores.Model
{
    public enum ApplicationSyncronizationOption
    {
        Disabled = 0,
        Enabled = 1
    }


    public enum GoToMeetingOption
    {
        FreeTrial = 0,
        Corporate = 1,
        /// <summary>
        /// An unset value of this enum is FreeTrial (0), not None.
        /// </summary>
        None = 2,
        WithPlugin = 3
    }


    public class CreateStoreInfo : CreateSiteInfoBase
    {
        #region Constructors

        public CreateStoreInfo(string hostBaseUrl, IISSite iisSite) : base(hostBaseUrl, iisSite)
        {

        }
        #endregion

        #region Properties
        public Farmset Farmset { get; set; }

        /// <summary>
        /// Starts as Disabled, the zero value, until it is set.
        /// </summary>
        public ApplicationSyncronizationOption EnableSynchronization { get; set; }
        #endregion
    }
}
