/*
 * Base for the wizard's last page, holding a title, description, friendly name and address, plus
 * summary groups and bullet items for display. Each text property notifies only when its value
 * changes, and some setters also notify properties computed from them. The collections are fixed
 * instances that callers fill in place, and the Has properties report whether they hold anything.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Obrotro.DeliveryServices.Admin.Presentation.Model.Wizard;
using Obrotro.DeliveryServices.Admin.Presentation.Properties;

namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels
{
    public abstract class SummaryViewModelBase : WizardPageViewModelBase
    {
        /// <summary>
        /// Created once per instance; the getter returns this same collection, so bindings see
        /// items added later.
        /// </summary>
        private readonly ObservableCollection<SummaryGroupViewModel> summaryGroups =
                                new ObservableCollection<SummaryGroupViewModel>();

        private readonly ObservableCollection<BulletItemViewModel> bulletItems =
                                new ObservableCollection<BulletItemViewModel>();

        private string title;

        private string description;

        private string friendlyName;

        private string url;

        protected SummaryViewModelBase()
        {
            // With these flags Finish is visible and enabled, Next is hidden, Back shows but stays
            // disabled, and Cancel is disabled.
            this.CanCancel = false;
            this.CanFinish = true;
            this.CanGoBack = false;
            this.ShowBack = true;
            this.HasAllData = true;
            this.IsValid = true;
        }

        #region Properties

        public string Title
        {
            get
            {
                return this.title;
            }

            set
            {
                if (this.title != value)
                {
                    this.title = value;
                    this.OnPropertyChanged("Title");
                }
            }
        }

        public string Description
        {
            get
            {
                return this.description;
            }

            set
            {
                if (this.description != value)
                {
                    this.description = value;
                    // A notification named HasDescription is raised together with Description.
                    this.OnPropertyChanged("HasDescription");
                    this.OnPropertyChanged("Description");
                }
            }
        }

        public override string DisplayName
        {
            get { return Resources.WizardPageSummary_DefaultDisplayName; }
        }

        public string FriendlyName
        {
            get
            {
                return this.friendlyName;
            }

            set
            {
                if (this.friendlyName != value)
                {
                    this.friendlyName = value;
                    this.OnPropertyChanged("FriendlyName");
                }
            }
        }

        public string FriendlyNameUrlText
        {
            // Fills the localized format string with FriendlyName; the change notification for
            // this text comes from the Url setter.
            get
            {
                return string.Format(
                    Resources.SummaryViewModelBase_FriendlyNameUrlText_The_URL_is,
                    this.FriendlyName);
            }
        }

        public string Url
        {
            get
            {
                return this.url;
            }

            set
            {
                if (this.url != value)
                {
                    this.url = value;
                    // IsAnyUrl is computed from Url, so it is notified here along with
                    // FriendlyNameUrlText.
                    this.OnPropertyChanged("FriendlyNameUrlText");
                    this.OnPropertyChanged("IsAnyUrl");
                    this.OnPropertyChanged("Url");
                }
            }
        }

        public ObservableCollection<SummaryGroupViewModel> SummaryGroups
        {
            get { return this.summaryGroups; }
        }

        public ObservableCollection<BulletItemViewModel> BulletItems
        {
            get { return this.bulletItems; }
        }

        public bool IsAnyUrl
        {
            // False for both a null and an empty Url.
            get { return !string.IsNullOrEmpty(this.Url); }
        }

        /// <summary>
        /// This property and HasBulletItems are computed on each read from the current counts of
        /// their collections.
        /// </summary>
        public bool HasSummaryGroups
        {
            get { return this.SummaryGroups.Count > 0; }
        }

        public bool HasBulletItems
        {
            get { return this.BulletItems.Count > 0; }
        }

        #endregion
    }
}
