/*
 * Farm wizard page that adds a display name, starting from a resource default, to the base page's
 * XML service configuration and treats an empty name as missing data.
 */
namespace Obrotro.DeliveryServices.Admin.Wing.Common.ViewModels
{
    using Obrotro.DeliveryServices.Admin.Wing.Common.Properties;

    public class FarmsViewModel : FarmsViewModelBase
    {
        /// <summary>
        /// Field initialisers run before the base constructor, so this default is already set when
        /// that constructor's Validate calls the GetHasAllData override.
        /// </summary>
        private string farmName = Resources.FarmsViewModel_farmName_Default_Farm_Name;

        public FarmsViewModel()
        {
        }

        public string FarmName
        {
            get
            {
                return this.farmName;
            }
            set
            {
                if (this.farmName != value)
                {
                    this.farmName = value;
                    this.OnPropertyChanged("FarmName");
                    // Revalidates because HasAllData depends on the name.
                    this.Validate();
                }
            }
        }

        protected override bool GetHasAllData()
        {
            bool hasAllData = base.GetHasAllData();

            // Whitespace is not empty here, so a name of "  " still counts as data present.
            if (string.IsNullOrEmpty(this.FarmName))
            {
                hasAllData = false;
            }

            return hasAllData;
        }
    }
}
