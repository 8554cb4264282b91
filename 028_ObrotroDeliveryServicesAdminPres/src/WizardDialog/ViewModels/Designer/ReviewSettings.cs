/*
 * Design-time sample data for the review page, exposed through a static instance so that a
 * designer can bind to InstanceSummaryGroups.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels.Designer
{
    [Localizable(false)]
    class ReviewSettings : ReviewSettingsViewModelBase
    {
        private static readonly ReviewSettings Instance = new ReviewSettings();

        public ReviewSettings()
        {
            //// Add some summary groups.

            for (int i=1 ; i<2 ; ++i)
            {
                // The loop runs only for i = 1, so it adds one group titled "Summary Group 1"
                // carrying the five items its constructor creates.
                var summaryGroup = new SummaryGroup { Title = string.Format("Summary Group {0}", i) };
                this.SummaryGroups.Add(summaryGroup);
            }

            //// Add a summary group with a longer title.
            var g = new SummaryGroup { Title = "This one has a longer title" };
            // This group also starts with five constructor items, so it ends with six.
            g.ReviewItems.Add(new ReviewItem { Key = "A longer key", Value = "A longer value as well" });
            this.SummaryGroups.Add(g);
        }

        public static ObservableCollection<SummaryGroupViewModel> InstanceSummaryGroups
        {
            get { return Instance.SummaryGroups; }
        }

    }
}
