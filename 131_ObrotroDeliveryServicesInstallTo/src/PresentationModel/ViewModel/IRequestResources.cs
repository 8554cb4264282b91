/*
 * Exposes a RequestResource event carrying ResourceRequestEventArgs to subscribers.
 */
using System;

namespace Obrotro.DeliveryServices.Install.Tools.Shared.PresentationModel.ViewModel
{
    public interface IRequestResources
    {
        event EventHandler<ResourceRequestEventArgs> RequestResource;
    }
}
