using System;
using Obrotro.Console.Common;

namespace Obrotro.Console.CommonControls
{
    /// <summary>
    /// View model of an item in an Obrotro list box or list view: the list controls keep their
    /// checked items and header check box in step with IsChecked and IsEnabled.
    /// </summary>
    public abstract class ViewModelBase : ModelBase
    {
        protected ViewModelBase()
        {
            // Items are enabled unless a view model says otherwise.
            PropertyBag.Set("IsEnabled", true);
        }

        /// <summary>
        /// Raised when IsChecked is set to a different value.
        /// </summary>
        public event EventHandler IsCheckedChangedViaProperty;

        /// <summary>
        /// Raised when IsEnabled is set to a different value.
        /// </summary>
        public event EventHandler IsEnabledChanged;

        /// <summary>
        /// Gets or sets whether the item is checked; null is indeterminate.
        /// </summary>
        public bool? IsChecked
        {
            get { return PropertyBag.Get<bool?>("IsChecked"); }
            set
            {
                if (PropertyBag.Set("IsChecked", value) && IsCheckedChangedViaProperty != null)
                {
                    IsCheckedChangedViaProperty(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the item can be checked.
        /// </summary>
        public bool IsEnabled
        {
            get { return PropertyBag.Get<bool>("IsEnabled"); }
            set
            {
                if (PropertyBag.Set("IsEnabled", value) && IsEnabledChanged != null)
                {
                    IsEnabledChanged(this, EventArgs.Empty);
                }
            }
        }
    }
}
