using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.Presentation.Controls
{
    /// <summary>
    /// A base view model for controls.
    /// </summary>
    public abstract class ControlViewModelBase : INotifyPropertyChanged
    {
        // Backing field for the IsValid property
        private bool isValid = true;
        // Backing field for the InvalidReason property
        private string invalidReason;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given property.
        /// </summary>
        /// <param name="propertyName">The name of the property to raise PropertyChanged for</param>
        protected void OnPropertyChanged([Localizable(false)] string propertyName)
        {
            // The handler is copied to a local first so that an unsubscribe between the null check
            // and the call cannot turn it into a null call.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// This starts true, so a new model counts as valid until a derived class sets it
        /// otherwise. InvalidReason starts null.
        /// </summary>
        public bool IsValid 
        { 
            get
            {
                return this.isValid; 
            }
            protected set
            {
                if (this.isValid != value)
                {
                    this.isValid = value;
                    OnPropertyChanged("IsValid");
                }
            } 
        }

        public string InvalidReason 
        { 
            get
            {
                return this.invalidReason;
            }
            protected set
            {
                // String != compares the text, so assigning an equal string raises no event.
                if (this.invalidReason != value)
                {
                    this.invalidReason = value;
                    OnPropertyChanged("InvalidReason");
                }
            } 
        }
    }
}
