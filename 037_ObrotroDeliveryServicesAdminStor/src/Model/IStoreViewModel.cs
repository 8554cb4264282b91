using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;

namespace Obrotro.DeliveryServices.Admin.Stores.Model
{
    /// <summary>
    /// Interface for the Site Summary entities. These are the objects displayed in the MMC grids
    /// </summary>
    public interface IStoreViewModel : IServiceSummary
    {
        /// <summary>
        /// Read-only; grid rows expose the store's state without letting the grid change it.
        /// </summary>
        bool IsApplicationSyncEnabled { get; }
        StoreSiteSummary SiteSummary { get; }
    }
}
