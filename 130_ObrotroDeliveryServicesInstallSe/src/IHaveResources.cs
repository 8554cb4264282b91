/*
 * Lets an object return a resource looked up by a string key.
 */
namespace Obrotro.DeliveryServices.Install.ServerSetup.UserInterface
{
    public interface IHaveResources
    {
        object GetResource(string key);
    }
}
