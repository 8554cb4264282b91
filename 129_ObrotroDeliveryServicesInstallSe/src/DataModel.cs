using System.ComponentModel;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows.Threading;
using Obrotro.DeliveryServices.Install.Tools.Shared.PresentationModel.Collections;

namespace Obrotro.DeliveryServices.Install.ServerSetup.Core
{
    /// <summary>
    /// Base class for models in this application. Exposes property-grid 
    /// style interface based on regular C# properties, but implemented
    /// using INotifyPropertyChanged.
    /// </summary>
    public class DataModel : INotifyPropertyChanged
    {
        // Fields ------
        #region Fields
        private PropertyChangedEventHandler _propertyChangedEvent;
        #endregion
        #region Data Members

        private readonly ConcurrentPropertyBag _propertyBag;
        #endregion
        #region Constructor

        // CTOR/DTOR ------
        /// <summary>
        /// Constructs a new DataModel
        /// </summary>
        public DataModel()
        {
            _propertyBag = new ConcurrentPropertyBag();

            // Forwards the bag's change notices as this model's own PropertyChanged, so every Set
            // made through the bag reaches bound views.
            _propertyBag.PropertyChanged += (sender, args) => SendPropertyChanged(args.PropertyName);

            // Every model starts Invalid; runs after the bag is wired, so this first change
            // already raises a notice.
            State = ModelState.Invalid;
        }
        #endregion

        #region Property Columns
        // Properties ------
        public bool IsActive
        {
            get { return Get(() => IsActive); }
            set { Set(() => IsActive, value); }
        }
        #endregion
        #region Public Methods

        public void Activate()
        {
            // Activate and Deactivate only call the hooks on a real state change, so repeated
            // calls do nothing.
            if (IsActive == false)
            {
                // The flag is set before OnActivated runs, so the hook sees IsActive already true.
                IsActive = true;
                OnActivated();
            }

        }

        /// <summary>
        /// Default (blank) implementation
        /// </summary>
        protected virtual void OnActivated()
        {}

        public void Deactivate()
        {
            if (IsActive)
            {
                IsActive = false;
                OnDeactivated();
            }
        }

        /// <summary>
        /// Default (blank) implementation
        /// </summary>
        protected virtual void OnDeactivated()
        {}

        // Events ------
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Custom accessors keep the handler in a private field that SendPropertyChanged
            // invokes directly.
            add { _propertyChangedEvent += value; }
            remove { _propertyChangedEvent -= value; }
        }

        #region ModelState
        public enum ModelState
        {
            Invalid, Fetching, Valid
        }

        public ModelState State
        {
            get { return Get(() => State); }
            set { Set(() => State, value); }
        }

        #endregion
        #endregion

        #region Dispatcher Property

        public Dispatcher Dispatcher
        {
            get { return _propertyBag.Dispatcher; }
        }

        #endregion

        // Protected methods ------
        protected void SendPropertyChanged(string propertyName)
        {
            // Copying to a local is not done here; a handler removed on another thread between the
            // check and the call can still be invoked.
            if (_propertyChangedEvent != null)
            {
                _propertyChangedEvent(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Calls to this method should be left_in this presenter class
        /// to "self-document" the classes significantly.
        /// </summary>
        [Conditional("Debug")]
        protected void VerifyCalledOnUIThread()
        {
        }

        protected bool Set<T>(string name, T value)
        {
            // Returns whether the stored value changed; callers such as InstallModel.Mode rely on
            // this to act only on real changes.
            return _propertyBag.Set(name, value);
        }

        /// <summary>
        /// Sets the value of the calling property.
        /// </summary>
        protected bool Set<T>(T value, [CallerMemberName] string name = null)
        {
            return _propertyBag.Set(name, value);
        }

        public bool Set<T>(Expression<System.Func<T>> expr, T value)
        {
            return _propertyBag.Set(expr, value);
        }

        /// <summary>
        /// Without a name, the value of the calling property.
        /// </summary>
        protected T Get<T>([CallerMemberName] string name = null)
        {
            return _propertyBag.Get<T>(name);
        }

        public T Get<T>(Expression<System.Func<T>> expr)
        {
            return _propertyBag.Get(expr);
        }
    }
}
