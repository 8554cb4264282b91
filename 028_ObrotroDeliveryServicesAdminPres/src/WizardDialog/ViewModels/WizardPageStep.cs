using System.ComponentModel;
using Obrotro.DeliveryServices.Admin.Presentation.Model.Wizard;

namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels
{
    /// <summary>
    /// Represents the visibility status of a page in a wizard which have discrete steps. <see cref="WizardStepsControl"/>.
    /// </summary>
    public class WizardPageStep : INotifyPropertyChanged
    {
        private string displayName;
        private bool isCurrentPage;
        private bool isCompletedPage;
        private bool isVisible;

        /// <summary>
        /// Display name and completion state are copied once here. IsCurrentPage starts false and
        /// changes only when the page raises a change for it.
        /// </summary>
        public WizardPageStep(IWizardViewModel page)
        {
            displayName = page.DisplayName;
            isCompletedPage = page.IsCompletedPage;
            isVisible = true;

            // add change notification for our collection
            // we will update the view model based on this change
            page.PropertyChanged += OnPagePropertyChanged;
        }

        /// <summary>
        /// Only IsCurrentPage and IsCompletedPage are mirrored from the page. A later DisplayName
        /// change on the page does not reach this step. A sender that is not an IWizardViewModel
        /// resets the flag to false.
        /// </summary>
        private void OnPagePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var page = sender as IWizardViewModel;
            if(e.PropertyName == "IsCurrentPage")
            {
                IsCurrentPage = (page != null) && page.IsCurrentPage;
            }
            else if(e.PropertyName == "IsCompletedPage")
            {
                IsCompletedPage = (page != null) && page.IsCompletedPage;
            }
        }

        /// <summary>
        /// Gets or sets the display name of the page.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return displayName;
            }
            set 
            {
                if (displayName != value)
                {
                    displayName = value;
                    // CombinedVisibility depends on DisplayName, so bindings to it are notified
                    // whenever the name changes.
                    OnPropertyChanged("CombinedVisibility");
                    OnPropertyChanged("DisplayName");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the page is the current wizard page.
        /// </summary>
        public bool IsCurrentPage
        {
            get
            {
                return isCurrentPage;
            }
            set
            {
                if (isCurrentPage != value)
                {
                    isCurrentPage = value;
                    OnPropertyChanged("IsCurrentPage");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the page indicates a finished page.
        /// </summary>
        public bool IsCompletedPage
        {
            get
            {
                return isCompletedPage;
            }
            set
            {
                if (isCompletedPage != value)
                {
                    isCompletedPage = value;
                    OnPropertyChanged("IsCompletedPage");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the page has to be shown.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                return isVisible;
            }
            set
            {
                if (isVisible != value)
                {
                    isVisible = value;
                    // CombinedVisibility also depends on IsVisible, so it is raised together with
                    // it.
                    OnPropertyChanged("CombinedVisibility");
                    OnPropertyChanged("IsVisible");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the page has to be shown.
        /// </summary>
        public bool CombinedVisibility
        {
            get
            {
                // A step with a null or empty name stays hidden even when IsVisible is true.
                return IsVisible && !string.IsNullOrEmpty(DisplayName);
            }
        }

        #region interface INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([Localizable(false)] string propertyName)
        {
            // The handler is copied to a local so an unsubscribe between the null check and the
            // call cannot cause a null reference.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
