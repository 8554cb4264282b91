/*
 * Declares a startup contract made of three parameterless component-registration hooks that return
 * nothing.
 */
namespace Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi
{
    public interface IStartupModule 
    {
        void RegisterComponents();
        void PreRegisterComponents();
        void PostRegisterComponents();
    }
}
