/*
 * Exposes a Unity dependency-injection container from the implementing object.
 */
using Microsoft.Practices.Unity;

namespace Obrotro.DeliveryServices.Install.Tools.Shared.PresentationModel
{
    public interface IHaveContainer
    {
        IUnityContainer Container { get; }
    }
}
