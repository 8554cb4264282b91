/*
 * Tracks whether a view model is active and exposes that state as a change-notifying property,
 * with hooks that subclasses override to react to activation and deactivation.
 */
namespace Obrotro.Windows.Input
{
    using System.ComponentModel;

    /// <summary>
    /// Base class for ViewModels that need to be notified when they're activated
    /// or deactivated.
    /// </summary>
    public class ActivateAwareViewModel : INotifyPropertyChanged
    {
        private bool _isActive;

        /// <summary>
        /// The setter is private, so only Activate and Deactivate change it, and it raises
        /// PropertyChanged only on an actual change.
        /// </summary>
        public bool IsActive 
        {
            get
            {
                return _isActive;
            }

            private set
            {
                if (value != _isActive)
                {
                    _isActive = value;
                    OnPropertyChanged("IsActive");
                }
            }
        }

        /// <summary>
        /// Repeated calls do nothing. IsActive is updated and announced before OnActivated runs, so
        /// the hook already sees the new state.
        /// </summary>
        internal void Activate()
        {
            if (!_isActive)
            {
                IsActive = true;
                OnActivated();
            }
        }

        /// <summary>
        /// Mirrors Activate: it has no effect when already inactive, and the change is announced
        /// before OnDeactivated runs.
        /// </summary>
        internal void Deactivate()
        {
            if (_isActive)
            {
                IsActive = false;
                OnDeactivated();
            }
        }

        protected virtual void OnActivated()
        {
        }
    
        protected virtual void OnDeactivated()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged if anything is listening.
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            var eh = PropertyChanged;

            if (eh != null)
            {
                eh(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
