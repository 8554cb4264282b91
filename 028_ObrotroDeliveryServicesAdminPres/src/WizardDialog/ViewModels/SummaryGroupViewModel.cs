/*
 * A titled group of review items. Title raises no change notification, and the item collection is
 * created once and never replaced.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels
{
    public class SummaryGroupViewModel
    {
        private readonly ObservableCollection<ReviewItem> reviewItems = new ObservableCollection<ReviewItem>();

        public string Title { get; set; }

        public ObservableCollection<ReviewItem> ReviewItems
        {
            get { return this.reviewItems; }
        }

        [Localizable(false)]
        public override string ToString()
        {
            // Example: the title "Summary Group" with five items gives "Summary Group (5
            // ReviewItems)".
            return string.Format(
                "{0} ({1} ReviewItems)", this.Title, this.ReviewItems.Count);
        }
    }
}
