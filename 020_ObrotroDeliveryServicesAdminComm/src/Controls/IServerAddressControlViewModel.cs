/*
 * Contract for a view model that holds a server address, a suggested address and a chosen IIS
 * site, and reports whether several sites exist.
 */
using Obrotro.DeliveryServices.Admin.Utils.IIS;

namespace Obrotro.DeliveryServices.Admin.Common.Controls
{
    public interface IServerAddressControlViewModel
    {
        bool DoMultipleSitesExist { get; }
        string SuggestedAddress { get; set; }
        string ServerAddress { get; set; }
        IISSite SelectedIISSite { get; set; }
    }
}
