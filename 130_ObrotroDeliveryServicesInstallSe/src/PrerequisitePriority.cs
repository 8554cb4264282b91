/*
 * Priority ranks for prerequisites; High, listed first, is the enum's default value.
 */
namespace Obrotro.DeliveryServices.Install.ServerSetup.UserInterface
{
    public enum PrerequisitePriority
    {
        High,
        Medium,
        Low
    }
}
