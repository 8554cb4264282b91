/*
 * Design-time sample data for the summary page. It fills every display field, two summary groups
 * and nine bullet items, and exposes the bullets of a static instance through InstanceBulletItems
 * for designer binding.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

using Obrotro.DeliveryServices.Admin.Presentation.Model;

namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels.Designer
{
    [Localizable(false)]
    class Summary : SummaryViewModelBase
    {
        private static readonly Summary Instance = new Summary();

        public Summary()
        {
            // These assignments go through the base properties, so they raise change
            // notifications; Url also notifies IsAnyUrl and FriendlyNameUrlText.
            this.Title = "This is the Summary Title";
            this.Description = "This is the description.";
            this.FriendlyName = "friendly name";
            this.Url = "this.is.the.url";

            //// Add some summary groups.

            for (int i = 1; i < 2; ++i)
            {
                // The loop runs once, for i = 1, giving one group with the five items from the
                // SummaryGroup constructor.
                var summaryGroup = new SummaryGroup { Title = string.Format("Summary Item {0}", i) };
                this.SummaryGroups.Add(summaryGroup);
            }

            //// Add a summary group with a longer title.
            var g = new SummaryGroup { Title = "This one has a longer title" };
            // The long-title group ends with six items: five from its constructor and this one.
            g.ReviewItems.Add(new ReviewItem { Key = "A longer key", Value = "A longer value as well" });
            this.SummaryGroups.Add(g);

            // The bullets cover combinations of text alone, text with a second constructor
            // argument, and text with a Description. They also include long text, description and
            // address strings that must wrap in a narrow control.
            this.BulletItems.Add(new BulletItemViewModel("Bullet point text", @"http://some.fake.url") { Description = "Bullet point description." });
            this.BulletItems.Add(new BulletItemViewModel("Bullet point only - no description or url."));
            this.BulletItems.Add(new BulletItemViewModel("Bullet point with description but no Url.") { Description = "This is the description" });
            this.BulletItems.Add(new BulletItemViewModel("Bullet point with description but a Url.", @"http://another.fake.url"));
            this.BulletItems.Add(new BulletItemViewModel("Bullet point with no description and event as taget", "Text for Event"));
            this.BulletItems.Add(new BulletItemViewModel("Bullet point with description and event as taget", "Text for Event") { Description = "The target is event" });

            this.BulletItems.Add(new BulletItemViewModel("Bullet item with long bullet text that should display nicely if the control isn't as wide as the text."));
            this.BulletItems.Add(new BulletItemViewModel("Long Description") { Description = "Bullet item with long description text that should display nicely if the control isn't as wide as the text." });
            this.BulletItems.Add(new BulletItemViewModel("Long Url", @"http://another.fakeurlthatisverylongandshouldwordwrapatsomepointifitistoowidetodisplayononeline"));
        }

        /// <summary>
        /// Showing the sample page needs no work.
        /// </summary>
        public override void OnShow()
        {
        }

        public static ObservableCollection<BulletItemViewModel> InstanceBulletItems
        {
            get { return Instance.BulletItems; }
        }
    }
}
