/*
 * Wraps one updater plugin for display. Id, name and info text are read straight from the plugin,
 * and visible, enabled and checked flags are added that raise change notifications only when their
 * value really changes. Equality and the hash code combine the wrapped plugin with the checked and
 * enabled flags only, so two wrappers that differ only in IsVisible are equal.
 */
using System;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.Model;

namespace Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.Controls
{
    public class ObrotroUpdaterPluginViewModel : ControlViewModelBase
    {
        private readonly ObrotroUpdaterPlugin basePlugin;
        private bool isChecked;
        private bool isEnabled;
        private bool isVisible;

        public ObrotroUpdaterPluginViewModel(ObrotroUpdaterPlugin plugin)
        {
            basePlugin = plugin;
            // A new wrapper starts enabled and visible but unchecked.
            isEnabled = true;
            isVisible = true;
        }

        /// <summary>
        /// These read through basePlugin without a null check, so they need a non-null plugin.
        /// GetHashCode, by contrast, tolerates null.
        /// </summary>
        public Guid Id { get { return basePlugin.Id; } }
        public string Name { get { return basePlugin.Name; } }
        public string InfoText { get { return basePlugin.InfoText; } }
        public bool HasInfoText { get { return !string.IsNullOrEmpty(InfoText); } }

        public bool IsVisible
        {
            get { return isVisible; }
            set 
            {
                if (isVisible != value)
                {
                    isVisible = value;
                    OnPropertyChanged("IsVisible");
                }
            }
        }

        public bool IsEnabled
        {
            get { return isEnabled; }
            set 
            {
                if (isEnabled != value)
                {
                    isEnabled = value;
                    OnPropertyChanged("IsEnabled");
                }
            }
        }

        public bool IsChecked
        {
            get { return isChecked; }
            set 
            {
                if (isChecked != value)
                {
                    isChecked = value;
                    OnPropertyChanged("IsChecked");
                }
            }
        }

        #region Override Equals
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // An exact type match is required, so an instance of a derived type never equals this
            // one.
            if (obj.GetType() != typeof(ObrotroUpdaterPluginViewModel)) return false;
            return Equals((ObrotroUpdaterPluginViewModel)obj);
        }

        public bool Equals(ObrotroUpdaterPluginViewModel other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return Equals(other.basePlugin, basePlugin) && other.isChecked.Equals(isChecked) && other.isEnabled.Equals(isEnabled);
        }

        /// <summary>
        /// The hash depends on the mutable IsChecked and IsEnabled. Toggling either flag while the
        /// object is a key in a hashed collection makes it unfindable. With plugin hash h and both
        /// flags true, the result is ((h*397)^1)*397^1.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int result = (basePlugin != null ? basePlugin.GetHashCode() : 0);
                result = (result * 397) ^ isChecked.GetHashCode();
                result = (result * 397) ^ isEnabled.GetHashCode();
                return result;
            }
        }
        #endregion
    }
}
