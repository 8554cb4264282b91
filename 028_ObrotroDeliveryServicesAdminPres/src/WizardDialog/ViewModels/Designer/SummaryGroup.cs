using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels.Designer
{
    [Localizable(false)]
    class SummaryGroup : SummaryGroupViewModel
    {
        public SummaryGroup()
        {
            this.Title = "Summary Group";

            // Adds "Key 1"/"Value 1" through "Key 5"/"Value 5". The upper bound is exclusive, so
            // there are five items.
            for (int i = 1; i < 6; ++i)
            {
                this.ReviewItems.Add(new ReviewItem { Key = string.Format("Key {0}", i), Value = string.Format("Value {0}", i) });
            }
        }
    }
}
