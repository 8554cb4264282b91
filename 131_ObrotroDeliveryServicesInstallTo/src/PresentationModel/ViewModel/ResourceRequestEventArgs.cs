using System;

namespace Obrotro.DeliveryServices.Install.Tools.Shared.PresentationModel.ViewModel
{
    /// <summary>
    /// Data of a view model's request for a resource it cannot supply itself.
    /// </summary>
    public class ResourceRequestEventArgs : EventArgs
    {
    }
}
