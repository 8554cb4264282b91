/*
 * Specializes ServiceLocationViewModel with fixed English title, description and display name
 * text, and passes null for both base constructor arguments.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Obrotro.DeliveryServices.Admin.Presentation.Properties;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;

namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels
{
    public class FakeLocationViewModel : ServiceLocationViewModel
    {
        public FakeLocationViewModel()
            : base(null, null)
        {
            TitleText = "Define Fake Service";
            DescriptionText = "A fake service is required to grant users access to the stores.";
        }

        /// <summary>
        /// Format string with one {0} slot; the virtual folder template below follows the same
        /// pattern under /Obrotro.
        /// </summary>
        protected override string ServiceNameTemplate
        {
            get { return "Fake Services {0}"; }
        }

        protected override string VirtualFolderTemplate
        {
            get { return "/Obrotro/FakeService {0}"; }
        }

        public override string DisplayName
        {
            get
            {
                return "Fake Display Name";
            }
        }
    }
}
