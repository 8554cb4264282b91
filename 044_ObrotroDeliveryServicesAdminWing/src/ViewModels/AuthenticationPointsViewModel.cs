/*
 * Adds nothing to FarmsViewModelBase; its XML service configuration and validation are inherited
 * as they are.
 */
namespace Obrotro.DeliveryServices.Admin.Wing.Common.ViewModels
{
    public class AuthenticationPointsViewModel : FarmsViewModelBase
    {
        public AuthenticationPointsViewModel()
        {
        }
    }
}
