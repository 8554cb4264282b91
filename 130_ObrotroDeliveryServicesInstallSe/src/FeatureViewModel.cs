using Obrotro.Velbelia.XenApp.Interfaces;

namespace Obrotro.DeliveryServices.Install.ServerSetup.UserInterface
{
    /// <summary>
    /// Screen row for one feature of a role.
    /// </summary>
    public class FeatureViewModel : InstallableItemViewModel
    {
        public FeatureViewModel(IFeature feature)
            : base(feature)
        {
        }
    }
}
